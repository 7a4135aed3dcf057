/*
 * Places a blob shadow beyond a caster, on the side away from a light, and keeps the shadow at the
 * height it started at. Start picks the light and places the shadow once. FixedUpdate places it
 * again only when Dynamic is set.
 */
using UnityEngine;

[AddComponentMenu("ElnoTec/Components/Basic Shadow"), NTExposedClass("Basic Shadow", "Cheap Blob shadow to work on dynamic and non dyamic objects")]
public class BasicShadow : MonoBehaviour
{
    [NTExposedProperty("The light working as the sun (not assigning this will mean the game chooses the right light (the one with the 'Sun' layer))")]
    public Light Sun;

    [NTExposedProperty("The object used as the point the sun casts through")]
    public GameObject Caster;

    [NTExposedProperty("Dynamic shadows get processed each frame, only use if this object moves around the scene")]
    public bool Dynamic;

    [NTExposedProperty("Used as a max distance movement for the shadow")]
    public float DistanceFactor = 0.2f;

    private float m_y;

    private Transform m_sun, m_caster;

    private void Awake()
    {
        // The height is read before any placement, and every later placement reuses it, so the
        // shadow never moves vertically.
        m_y = transform.position.y;
    }

    private void Start()
    {
        if (!Sun)
        {
            // If no light is assigned, the first light tagged Sun is used; if no light has that
            // tag, the first light returned is used.
            var sun = FindObjectsOfType<Light>();
            foreach (var s in sun)
            {
                if (string.Compare(s.tag, "Sun") == 0)
                {
                    m_sun = s.transform;
                    Sun = s;
                    break;
                }
            }
            if (!m_sun)
            {
                m_sun = sun[0].transform;
                Sun = sun[0];
            }
        }
        else m_sun = Sun.transform;

        if (Caster)
        {
            m_caster = Caster.transform;
        }
        
        if (m_sun && m_caster)
        {
            PositionShadow();
        }
    }

    private void FixedUpdate()
    {
        if (m_sun && m_caster && Dynamic)
        {
            PositionShadow();
        }
    }

    private void PositionShadow()
    {
        // The offset is the unit direction from light to caster times DistanceFactor. For a light
        // at (10,10,0), a caster at the origin and the default 0.2, this gives about
        // (-0.14,-0.14,0), so the shadow sits 0.14 beyond the caster on x.
        var casterPos = DistanceFactor * (m_caster.position - m_sun.position).normalized;
        casterPos += m_caster.position;
        transform.position = new Vector3(casterPos.x, m_y, casterPos.z);
    }
}
