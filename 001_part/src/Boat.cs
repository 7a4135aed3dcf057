/*
 * Bobs an object up and down around its starting height and rolls it on X and Z. All three are
 * driven by one sine of accumulated time, so height and roll peak together every 2π ≈ 6.3 seconds.
 */
using UnityEngine;

[AddComponentMenu("ElnoTec/Components/Boat")]
[NTExposedClass("Boat", "Control script giving a bobbing wave motion to a boat")]
public class Boat : MonoBehaviour
{
    #region Fields
    private float m_progressedTime;
    private float m_yOffset;
    #endregion Fields

    #region Properties
    [NTExposedProperty("How much the boat bobs in the sea")]
    public float BobFactor = 0.1f;

    [NTExposedProperty("How much the side to side roll is")]
    public float XRotation = 5f;

    [NTExposedProperty("How much the forward roll is")]
    public float ZRotation = 5f;
    #endregion Properties

    #region Unity Methods
    private void Start()
    {
        m_progressedTime = Time.time;
        m_yOffset = transform.position.y;
    }

    private void Update()
    {
        m_progressedTime += Time.deltaTime;

        var sinePeriod = Mathf.Sin(m_progressedTime);

        //Move up and down
        var pos = transform.position;
        // With BobFactor 0.1 and a start height of 2, y swings between 1.9 and 2.1.
        pos.y = m_yOffset + (sinePeriod * BobFactor);
        transform.position = pos;

        //Roll rotation.x + z
        var rot = transform.localRotation.eulerAngles;
        rot.x = sinePeriod * XRotation;
        rot.z = sinePeriod * ZRotation;
        // The Y rotation is kept, while X and Z are overwritten every frame.
        transform.localRotation = Quaternion.Euler(rot);
    }
    #endregion Unity Methods
}
