/*
 * Builds and arranges a row of mesh children along local z and tints them from a gradient.
 * PlaceTrees destroys any existing trees and creates textures.Count * repeat children that cycle
 * through the textures sorted by name. It then positions them with SpaceTrees and colors them with
 * SetColors. Every instance registers itself in the static all list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TreeLine : MonoBehaviour {
	public static List<TreeLine> all = new List<TreeLine>();

	public Material mat;
	public Mesh mesh;
	public List<Texture> textures;
	public float repeat = 1;
	public float totalLength = 48;

	[HideInInspector]
	public List<GameObject> trees;
	[HideInInspector]
	public List<Material> treeMaterials;
	
	public AnimationCurve xCurve;
	public float xCurveLoops = 1;
	public float xCurveMin = -1;
	public float xCurveMax = 1;
	
	public AnimationCurve yCurve;
	public float yCurveLoops = 1;
	public float yCurveMin = -1;
	public float yCurveMax = 1;

	public Vector2 xyScale = Vector2.one;

	public Gradient colorGradient;
	public float colorFrequency = 1;
	public float colorPhase;

	void Start() {
		if (all.IndexOf(this) == -1) all.Add(this);
	}
	
	void OnEnable () {
		// Picks up only the children beyond those already recorded in trees.
		for (int i=trees.Count; i<transform.childCount; i++) {
			trees.Add(transform.GetChild(i).gameObject);
			treeMaterials.Add(transform.GetChild(i).GetComponent<MeshRenderer>().material);
		}
	}

	void OnDestroy() {
		all.Remove(this);
	}

	void Update () {
	}

	public void SetColors() {
		for (int i=0; i<treeMaterials.Count; i++) {
			// With 10 materials, frequency 2 and phase 0, tree 3 samples the gradient at 0.6 and
			// tree 7 at 1.4 % 1 = 0.4, so the gradient repeats twice along the row.
			treeMaterials[i].SetColor("_Color", colorGradient.Evaluate(((float)i / treeMaterials.Count * colorFrequency + colorPhase) % 1f));
		}
	}

	public void PlaceTrees() {
		if (trees != null)
			foreach(GameObject t in trees)
				DestroyImmediate(t);

		textures = textures.OrderBy(t => t.name).ToList();

		trees = new List<GameObject>();
		treeMaterials = new List<Material>();
		// repeat can be fractional: 4 textures with a repeat of 1.5 give 6 trees.
		for (int i=0; i<textures.Count*repeat; i++) {
			GameObject g = new GameObject(gameObject.name + " - " + i);
			g.transform.parent = transform;
			g.transform.localRotation = Quaternion.identity;
			g.AddComponent<MeshFilter>().mesh = mesh;
			MeshRenderer m = g.AddComponent<MeshRenderer>();
			m.sharedMaterial = mat;
			// Reading material gives each renderer its own material instance, so each tree's
			// texture and color are set separately.
			m.material.mainTexture = textures[i%textures.Count];
			treeMaterials.Add(m.material);
			
			trees.Add(g);
		}

		SpaceTrees();
		SetColors();
	}
	public void SpaceTrees() {
		for (int i=0; i<trees.Count; i++) {
			// iter runs from 0 up to just below 1, so z covers totalLength without reaching it: 8
			// trees over 48 sit 6 units apart, and each curve is sampled at iter times its loop
			// count.
			float iter = (float)i / trees.Count;
			
			trees[i].transform.localPosition = new Vector3(
				Mathf.Lerp(xCurveMin, xCurveMax, xCurve.Evaluate(iter * xCurveLoops)),
				Mathf.Lerp(yCurveMin, yCurveMax, yCurve.Evaluate(iter * yCurveLoops)),
				iter*totalLength
			);
			trees[i].transform.localScale = new Vector3(
				xyScale.x,
				xyScale.y,
				1
			);
		}
	}
}
