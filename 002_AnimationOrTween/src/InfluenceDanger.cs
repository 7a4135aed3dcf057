using UnityEngine;

[AddComponentMenu("ElnoTec/Dangers/Influence Danger")]
[NTExposedClass("Influence Danger")]
[NTExposedClassRequirements("Collider")]
public class InfluenceDanger : Danger 
{
    #region Exposed Properties

    /// <summary>
    /// This is a directional modifier that is applied to pulable objects when the target is pulled 
    /// </summary>
    [NTExposedProperty("The direction of the influence")]
    public Vector3 Influence = Vector3.right;

    /// <summary>
    /// This value scales the pull amount by a given value
    /// </summary>
    [NTExposedProperty("The speed at which something is influenced")]
    public float Speed = 1.0f;    

    #endregion

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        // base.Update returning early does not end this method, so the pause is checked again
        // here. Pulling happens only while a kill hold is running.
        if (Killing && !m_paused)
        {
            // Pull the targets
            foreach (var target in m_targets)
            {
                if (target.Killable != null)
                {
                    // Scaling by the frame time makes the per-second pull Influence times Speed.
                    // For example, (1,0,0) with Speed 2 gives 2 units per second along x.
                    target.Killable.Influence(Influence * (Speed * Time.deltaTime));
                }
            }  
        }
    }
}
