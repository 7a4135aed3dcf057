using UnityEngine;
using System;

/**
  * @class MenuHelicopter.cs
  * 
  * This class handles the main menus helicopter unit - a separate class due to the different uses
  */

[AddComponentMenu("ElnoTec/Components/Menu Helicopter")]
[NTExposedClass("Menu Helicopter")]
public class MenuHelicopter : MonoBehaviour 
{
	[NTExposedProperty("Speed the helicopter X rotates when taking off")]
	public float RotationSpeed = 40;	/**< The speed the X rotation will change when the helicopter takes off or lands */
	[NTExposedProperty("The helicopter max X rotation")]
	public float MaxRotation = 40;		/**< The limit the X rotation change can achieve when the helicopter is taking off or landing */

	/// <summary>
	/// Found in children in Awake; Awake fails if no Animator exists below this object.
	/// </summary>
	private Animator 				m_animator;	/**< Animator component attatched */
	private FlyingState				m_flyingStatus; /**< The current state of the helicopter (landed, landing, taking off) */
	/// <summary>
	/// Set by TakeOff; the helicopter flies straight toward it until it passes a height of 4.
	/// </summary>
	private Vector3 				m_endPoint;	/**< Only used when the helicopter is taking off- the point the helicopter will land at */
	private const float 			k_speed = 3;/**< Base move speed of the helicopter */
	/// <summary>
	/// Keeps the speed above zero near the ground, otherwise the landing would stall before y drops
	/// below 0.
	/// </summary>
	private const float k_minSpeed = 0.5f;		/**< The lowest the speed value can be (desribed in Update method) */
	/// <summary>
	/// Below this height speed scales with y; e.g. at y 0.3 speed is 0.9, at y 0.1 it is clamped to
	/// 0.5.
	/// </summary>
	private const float k_slowHeight = 0.5f;	/**< The height the helicopter will begin to gradually fly slower (desribed in Update method) */

	/**
	 * This property is used to notify the main menu camera that the helicopter has landed
	 * 
	 * @property OnLanded
	 * @see MainManager
	 */
	
	public static Action OnLanded;
	
	/**
	 * This function is used on awake to retrieve the animator component
	 * 
	 * @return void
	 */
	
	private void Awake()
	{
		m_animator = GetComponentInChildren<Animator>();
		// Plays the landing clip directly because ChangeState only sets animator bools.
		m_animator.Play(FlyingState.Landing.ToString());
	}

	/**
	 * This function is used on start to set the flying state to landing
	 * 
	 * @return void
	 */
	
	private void Start()
	{
		// The default enum value of m_flyingStatus must differ from Landing, otherwise ChangeState
		// does nothing and the bools are never set.
		ChangeState(FlyingState.Landing);
	}

	/**
	 * This function is used to progressivly move up or down, of forwards depending on the flying state
	 * 
	 * @return void
	 */
	
	private void Update()
	{
		Vector3 position = transform.position;
		
		// OK all this is horrificly complicated!
		// Basically the helicopter starts off slow so its a lot less of a jaring experience when the helicopter loads first time round but also
		// the helicopter will slow as it approaches the ground and other objects so you dont collide! (dont notice this one ;)
		float speed = Mathf.Clamp(position.y < k_slowHeight ? position.y*k_speed : k_speed, k_minSpeed, k_speed);
		
		switch (m_flyingStatus)
		{
		case FlyingState.Landed:
			break;
		case FlyingState.Landing:
			position.y -= speed * Time.deltaTime;
			transform.position = position;
			// Landing ends just below ground level, and OnLanded fires once because the state then
			// changes.
			if(position.y < 0f)
			{
				ChangeState(FlyingState.Landed);
				if(OnLanded != null) OnLanded.Invoke();
			}
			break;
		case FlyingState.TakingOff:
			Vector3 direction = m_endPoint - position;
			position += direction.normalized * speed * Time.deltaTime;
			transform.position = position;

			Vector3 temp = transform.rotation.eulerAngles;
			temp.x += RotationSpeed * Time.deltaTime;
			// The clamp stops the nose pitching past MaxRotation while taking off.
			temp.x = Mathf.Clamp(temp.x, 0, MaxRotation);
			transform.rotation = Quaternion.Euler(temp);

			// Past this height the menu helicopter destroys itself, so TakeOff is one-way.
			if(position.y > 4)
			{
				DestroyObject(gameObject);
			}
			break;
		default:
			break;
		}
	}

	/**
	 * This function is used to change the flying state of the helicopter
	 * 
	 * @param status status to change to
	 * @see FlyingState
	 * @return bool
	 * was a change carried out
	 */
	
	private bool ChangeState(FlyingState status)
	{
		if(m_flyingStatus != status)
		{
			m_flyingStatus = status;
			
			if(m_animator)
			{
				string[] states = Enum.GetNames(typeof(FlyingState));
				foreach (string state in states)
				{
					// Every state bool is cleared first so only one is true at a time.
					m_animator.SetBool(state, false);
				}
				
				m_animator.SetBool(m_flyingStatus.ToString(), true);
			}
			return true;
		}
		return false;
	}

	/**
	 * This function is used to start the taking off process
	 * 
	 * @param endPoint the end point where the helicopter will disappear
	 * @return void
	 */
	
	public void TakeOff(Vector3 endPoint)
	{
		m_endPoint = endPoint;
		ChangeState(FlyingState.TakingOff);
	}
}
