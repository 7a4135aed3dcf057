/*
 * Lays the active Items out in a ring around the origin, with an NTOrbitCamera found in the scene
 * circling them. The camera's rotation events drive the rest. While it turns, item colliders are
 * disabled. When it stops, the nearest item is found and the camera is given a TargetAngle to face
 * it, and Update re-enables colliders half a second later. When CullingDistance is positive, each
 * transform under the items switches between the "Carousel" and "Default" layers by distance on
 * rotating frames.
 */
using UnityEngine;
using System.Collections.Generic;

[NTExposedClass("Carousel", "Creates a rotating carousel of items for the user to scroll through")]
[AddComponentMenu("ElnoTec/UI/Carousel")]
public class Carousel : MonoBehaviour
{
    NTOrbitCamera m_camera;
    /// <summary>
    /// float.MaxValue means no collider re-enable is pending.
    /// </summary>
    float m_activateItemsTimer = float.MaxValue;
    List<Collider> m_colliders = new List<Collider>();
    List<MeshRenderer> m_text = new List<MeshRenderer>();

    bool m_culling = false;
    /// <summary>
    /// These hold layer indices from NameToLayer, not bit masks.
    /// </summary>
    int m_layerMask = 0;
    int m_defaultLayerMask = 0;
    List<Transform> m_allGameObjects = null;
    List<GameObject> m_items = null;

    [NTExposedProperty]
    public float Radius = 60f;

    [NTExposedProperty]
    public Vector3 CameraOffset = new Vector3(0f, 0f, -30f);

    public bool Rotating
    {
        get;
        protected set;
    }

    [NTExposedArrayProperty]
    public GameObject[] Items;

    [NTExposedProperty("The distance from the camera to cull an object (0 = no culling). 'Carousel' layer must be added to all items in carousel")]
    public float CullingDistance;

    // Use this for initialization
	void Start () 
    {        
        Rotating = false;
        m_items = new List<GameObject>(Items);
        // Items inactive at Start are dropped and never arranged or culled; the list must not end
        // up empty, since later code indexes its first entry.
        m_items.RemoveAll(item => { return !item.activeSelf; });

        // The scene must contain an NTOrbitCamera; these handlers are removed again in OnDestroy.
        m_camera = (NTOrbitCamera)FindObjectOfType(typeof(NTOrbitCamera));
        m_camera.CameraStartRotating += OnCameraStartRotating;
        m_camera.CameraEndRotating += OnCameraEndRotating;

        // With the defaults the camera starts at (0, 0, -90): the offset's -30 plus -Radius.
        m_camera.transform.position = CameraOffset + new Vector3(0f, 0f, -Radius);
		ArrangeItems ();
        
        if (CullingDistance > 0f)
        {
            m_allGameObjects = new List<Transform>();
            foreach (var item in m_items)
            {
                m_allGameObjects.Add(item.transform);
                m_allGameObjects.AddRange(item.GetComponentsInChildren<Transform>());
            }
            m_culling = true;
            m_layerMask = LayerMask.NameToLayer("Carousel");
            m_defaultLayerMask = LayerMask.NameToLayer("Default");
            RefreshCulling();
        }
	}

	public void ArrangeItems()
	{
        // Items are spread evenly: with 4 items angle is 90, so they get Y rotations 360, 270, 180
        // and 90.
        float angle = 360f / (float)m_items.Count;
		float rotation = 360f;
		foreach (var item in m_items)
		{
            // The root is reset to the origin with no rotation so its children can be pushed out
            // in world space before the whole item is turned about Y.
            item.transform.position = Vector3.zero;
            item.transform.rotation = Quaternion.identity;                                    
            var col = item.GetComponentInChildren<Collider>();
            if (col)
                m_colliders.Add(col);
            var text = item.GetComponentInChildren<TextMesh>();
            if (text)            
                m_text.Add(text.GetComponent<MeshRenderer>());

            for (int i = 0; i < item.transform.childCount; i++)
            {

                var pos = item.transform.GetChild(i).transform.position;
                // Each child keeps its x and y but is placed Radius units out along -Z, offset by
                // its own local z; the rotation below swings it onto the ring.
                item.transform.GetChild(i).transform.position = new Vector3(pos.x, pos.y, -Radius + item.transform.GetChild(i).transform.localPosition.z);
            }
            item.transform.rotation = Quaternion.Euler(0f, rotation, 0f);
            rotation -= angle;
		}
	}

    void OnDestroy()
    {
        if (m_camera)
        {
            m_camera.CameraStartRotating -= OnCameraStartRotating;
            m_camera.CameraEndRotating -= OnCameraEndRotating;
        }
    }

    public void RemoveItem(string name)
    {
        foreach(var item in m_items)
        {
            if (string.Compare(item.name, name) == 0)
                item.SetActive(false);
        }
    }

    // Update is called once per frame
	void Update () 
    {
        // Colliders return only once the camera is no longer being dragged and the half-second
        // delay from OnCameraEndRotating has passed.
        if (!m_camera.Dragging && Time.time > m_activateItemsTimer)
        {
            m_activateItemsTimer = float.MaxValue;
            foreach (var col in m_colliders)
                col.enabled = true;
        }

        if (Rotating)
            RefreshCulling();
    }

    public void RefreshCulling()
    {
        if (m_culling)
        {
            Vector3 camPos = m_camera.transform.position;

            foreach (var go in m_allGameObjects)
            {
                // Beyond CullingDistance from the camera a transform goes to the "Carousel" layer,
                // within it to "Default".
                go.gameObject.layer = Vector3.Distance(go.transform.position, camPos) > CullingDistance ? m_layerMask : m_defaultLayerMask;
            }
        }
    }

    public void SnapToIndex(int index)
    {
        // The camera keeps its height and horizontal distance and is placed at the item's angle
        // plus 180 degrees: for an item at 90 the angle is 270, giving x = -distance and z = 0,
        // and it then takes the item's Y rotation.
        var rotation = m_items[index].transform.rotation.eulerAngles.y;
        var camPos = m_camera.transform.position;
        var distance = new Vector3(camPos.x, 0f, camPos.z).magnitude;

        var newCamPosZ = Mathf.Cos(Mathf.Deg2Rad * (rotation + 180f)) * distance;
        var newCamPosX = Mathf.Sin(Mathf.Deg2Rad * (rotation + 180f)) * distance;

        m_camera.transform.position = new Vector3(newCamPosX, camPos.y, newCamPosZ);

        var camRot = m_camera.transform.rotation.eulerAngles;

        m_camera.transform.rotation = Quaternion.Euler(camRot.x, rotation, camRot.z);
    }

    void OnCameraStartRotating()
    {
        foreach (var col in m_colliders)
            col.enabled = false;

        Rotating = true;
    }

    void OnCameraEndRotating()
    {
        m_activateItemsTimer = Time.time + 0.5f;
        
        var minDistance = float.MaxValue;
        float distance;
        // An item with no collider must have a child, whose position stands in for the item.
        GameObject closestItem = m_items[0];
        
        // The camera position is flattened to y = 0 before distances are measured.
        var camPos = new Vector3(m_camera.transform.position.x, 0f, m_camera.transform.position.z);
        foreach (var item in m_items)
        {
            var col = item.GetComponentInChildren<Collider>();
            if (col)
            {
                distance = Vector3.Distance(col.transform.position, camPos);
            }
            else
            {
                distance = Vector3.Distance(item.transform.GetChild(0).transform.position, camPos);
            }
                        
            if (distance < minDistance)
            {
                minDistance = distance;
                if (col)
                {
                    closestItem = col.gameObject;
                }
                else
                {
                    closestItem = item.transform.GetChild(0).gameObject;
                }
            }
        }

        var targetPos = new Vector3(m_camera.Target.transform.position.x, 0f, m_camera.Target.transform.position.z);
        var closestItemPos = new Vector3(closestItem.transform.position.x, 0f, closestItem.transform.position.z);
        // Vector3.Angle is unsigned, so the sign of the cross product's Y component sets the turn
        // direction of the TargetAngle handed to the camera.
        float angle = Vector3.Angle(camPos - targetPos, closestItemPos - targetPos);
        Vector3 cross = Vector3.Cross(camPos - targetPos, closestItemPos - targetPos);
        if (cross.y > 0f)
            angle = -angle;

        m_camera.TargetAngle = angle;
        Rotating = false;
    }

    public void Show()
    {
        foreach (var item in m_items)        
            item.SetActive(true);        
    }

    public void Hide()
    {
        foreach (var item in m_items)
            item.SetActive(false);

    }

    public void DisableColliders()
    {
        foreach (var col in m_colliders)
            col.enabled = false;
    }

    public void EnableColliders()
    {
        foreach (var col in m_colliders)
            col.enabled = true;
    }

    public void ShowText()
    {
        foreach (var text in m_text)
            text.enabled = true;
    }

    public void HideText()
    {
        foreach (var text in m_text)
            text.enabled = false;
    }
}
