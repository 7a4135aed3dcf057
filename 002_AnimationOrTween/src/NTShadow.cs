/*
 * Pins a shadow mesh at a fixed world height, keeping its own x and z, and shrinks it as the
 * parent rises. Rotation can optionally be cancelled. Start records the scale and rotation that
 * Update reuses every frame. TurnOn and TurnOff use the MeshRenderer fetched in Start, so they
 * need Start to have run.
 */
using UnityEngine;

[NTExposedClassRequirements("MeshRenderer")]
[NTExposedClass("Shadow", "This will make the object always be offset at a set height", "Note: This will not raycast and undulate with a ground surface mesh!")]
[AddComponentMenu("ElnoTec/Utilities/Shadow")]
public class NTShadow : MonoBehaviour {
	MeshRenderer m_meshRenderer;
	Vector3 m_originalRotation;
	Vector3 m_scale;

	[NTExposedProperty("Will always zero rotation in world space which is good for spherical shadows")]
	public bool ZeroWorldRotation;

	[NTExposedProperty("Height above ground plane")]
	public float ShadowHeight = 0.1f;

	[NTExposedProperty("How to scale as the original transform moves away and the shadow should get smaller")]
	public float ScaleFactor = 1f;

	[NTExposedProperty("Factor effect on the scale of the shadow base on height")]
	public float ScaleHeightFactor = 0.1f;

	[NTExposedProperty("Will always zero rotation which is good for spherical shadows")]
	public bool ZeroRotation = true;

	// Use this for initialization
	void Start () {
		this.transform.position = new Vector3(this.transform.position.x, this.ShadowHeight, this.transform.position.z);
		// This is the base for every later scale, so changes to localScale after Start are
		// overwritten each frame.
		this.m_scale = this.transform.localScale;
		this.m_originalRotation = this.transform.rotation.eulerAngles;
		this.m_meshRenderer = GetComponent<MeshRenderer>();
	}

	// Update is called once per frame
	void Update () {
		this.transform.position = new Vector3(this.transform.position.x, this.ShadowHeight, this.transform.position.z);
		// The scale falls linearly with parent height. With ScaleFactor 1 and ScaleHeightFactor
		// 0.1, a parent at y = 2 gives 0.8 of the original scale, and at y = 10 it gives 0. A
		// parent transform is required.
		var heightFactor = this.ScaleFactor - (this.transform.parent.position.y * this.ScaleHeightFactor);
		this.transform.localScale = m_scale * heightFactor;
		
		if (this.ZeroRotation)
		{
			this.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		}

		// This runs after ZeroRotation, so it wins when both are set. It keeps the recorded x and
		// z angles and the current y angle, which is 0 if ZeroRotation ran.
		if (this.ZeroWorldRotation)
		{
			this.transform.rotation = Quaternion.Euler(this.m_originalRotation.x, this.transform.rotation.eulerAngles.y, this.m_originalRotation.z);
		}
	}

	public void TurnOn()
	{
		m_meshRenderer.enabled = true;
	}

	public void TurnOff()
	{
		m_meshRenderer.enabled = false;
	}
}
