/*
 * Destroys this object's leaf transforms one by one, lowest z first, once each falls behind the
 * guide's z, and then destroys the object itself.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ObjectDestroyer : MonoBehaviour {
	public Transform destroyGuide;

	List<Transform> children;
	
	void Start() {
		children = new List<Transform>();
		AddChildren(transform);

		children = children.OrderBy(x => x.position.z).ToList();
	}

	void OnEnable() {
		if (destroyGuide == null)
			destroyGuide = Camera.main.transform;
	}

	void AddChildren(Transform t) {
		if (t.childCount == 0)
			children.Add(t);
		else for (int i=0; i<t.childCount; i++)
			AddChildren(t.GetChild(i));
	}
	
	void Update () {
		if (children.Count == 0)
			Destroy(gameObject);
		else if (children[0].transform.position.z < destroyGuide.position.z) {
			Destroy(children[0].gameObject);
			children.RemoveAt(0);
		}
	}
}
