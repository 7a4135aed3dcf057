/*
 * Static helpers that look up child transforms by tag or name. When recurse is false they look
 * only at direct children. When recurse is true they walk the whole hierarchy through
 * GetComponentsInChildren and return matches in that order. Name lookups fall back to
 * Transform.Find when the recursive pass finds nothing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public static class Find
{

	public static Transform[] ChildrenWithTags(GameObject parentGameObject, string tag, bool recurse = false)
	{
		if (recurse)
		{
			var tempTransformList = new List<Transform>();
			// GetComponentsInChildren includes the parent's own Transform, so the parent is
			// returned when it carries the tag; inactive objects are skipped.
			var childTransforms = parentGameObject.GetComponentsInChildren<Transform>();
			foreach (var childTransform in childTransforms)
			{
				if (String.Compare(childTransform.tag, tag) == 0)
				{
					tempTransformList.Add(childTransform);
				}
			}
			return tempTransformList.ToArray();
		}
		return (from Transform childTransform in parentGameObject.transform //cast to transform so we can use Linq ToArray function on the result
				where childTransform.gameObject.tag == tag
				select childTransform).ToArray();
	}

	/// <summary>
	/// Returns one Transform, the first match in hierarchy order, or null when nothing matches.
	/// </summary>
	public static Transform ChildrenWithName(Transform parentTransform, string name, bool recurse = false)
	{
		if (recurse)
		{
			foreach (var childTransform in parentTransform.GetComponentsInChildren<Transform>())
			{
				if (String.Compare(childTransform.name, name) == 0)
				{
					return childTransform;
				}
			}
		}
		
		// Also reached when the recursive search finds no match.
		return parentTransform.Find(name);
	}

    public static GameObject GameObjectChildWithName(Transform parentTransform, string name, bool recurse = false, bool includeInactive = false)
    {
        if (parentTransform == null || String.IsNullOrEmpty(name))
        {
            return null;
        }

        if (recurse)
        {
            foreach (var childTransform in parentTransform.GetComponentsInChildren<Transform>(includeInactive))
            {
                if (String.Compare(childTransform.name, name) == 0)
                {
                    return childTransform.gameObject;
                }
            }
        }

        var result = parentTransform.Find(name);
        // Unity's bool conversion treats a missing or destroyed Transform as false, giving null.
        return result ? result.gameObject : null;
    }
}
