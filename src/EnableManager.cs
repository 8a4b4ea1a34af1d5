using UnityEngine;
using System.Collections.Generic;
using System.Linq;
public class EnableManager : MonoBehaviour
{
    List<Transform> all;
    public Transform forest;
    public Transform tracker;
    public float maxDistance = 50f;
    int enabledCount;

    void OnEnable()
    {
        all = forest.GetAllSubChildren();
        // Sorted nearest-first by z, so index 0 is always the next object to be passed and the
        // enabledCount objects at the front are the ones switched on.
        all = all.OrderBy(a => a.position.z).ToList();
        for (int i = 0; i < all.Count; i++)
        {
            all[i].gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (all.Count == 0) return;

        if (all[0].position.z < tracker.position.z)
        {
            Transform t = all[0];
            // Climb through parents whose only child is this chain, so empty wrapper objects are
            // destroyed with it.
            while (t.parent != null && t.parent.childCount == 1)
            {
                t = t.parent;
            }
            Destroy(t.gameObject);
            all.RemoveAt(0);
            // Removing index 0 shifts every entry down by one, so enabledCount must follow, unless
            // index 0 was never switched on.
            if (enabledCount > 0) enabledCount--;
        }
        if (enabledCount > -1 && enabledCount < all.Count)
        {
            if (all[enabledCount].position.z < tracker.position.z + maxDistance)
            {
                all[enabledCount].gameObject.SetActive(true);
                enabledCount++;
                // Recurse so every object within range is switched on this frame, not one per
                // frame.
                Update();
            }
        }
    }
}
