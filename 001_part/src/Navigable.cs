using System;
using UnityEngine;

/**
  * @class Navigable.cs
  * 
  * This class handles any unit that can navigate via Unity's NavigationMesh methods - inherit from this or use directly
  */

[AddComponentMenu("ElnoTec/Components/Navigable")]
[RequireComponent(typeof(Collider))]
[NTExposedClass("Navigable")]
[NTExposedClassRequirements(new string[]{"Collider"})]
public class Navigable : Destructible, IPausable, IDamagable
{
	public enum NavigationType 
	{ 
		None, 		/**< No navigation points, use target info */
		Normal,		/**< Traverses the nav points in order from the first to the last */
		Loop,		/**< Traverses the nav points cyclicly */
		Random,		/**< Traverses the nav points randomly */
		Ground		/**< Ground unit: a trigger zone turns it off even when NavigablesRemainActive */
	}

	public enum ActionType	/**< What the unit will do on action */
	{
		Freeze, 	/**< Stop a long as action is performed */
		Retreat,	/**< Retreat along you nav points for (typeOfNavigation == retreat each nav point is treated as a retreat node back to normal mode */
		Progress	/**< Progress along your nav points but exicute the action (will not backtrack on itself - if you want that create the loop in reverse? */
	}
 
	public enum ActionOnType
	{
		Detection,			/**< When detected by another unit that is not friendly */
		Targeted,			/**< When targeted by another unit that is not friendly */
		DetectionAndTargeted/**< Either detected or targeted by another unit that is not friendly */
	}

	[NTExposedArrayProperty("The way the Navigation points are traversed")]
	public NavigationType 		TypeOfNavigation;	/**< Navigational type */
	[NTExposedArrayProperty("Navigation points to traverse (leaving this blank and using a navigation type will add all nav points!)")]
	public NavPoint[] 			NavigationPoints;	/**< An array of series's of navigation points that traversal will take place over */
	[NTExposedArrayProperty("What action to perform when detected or damage (select below)")]
	public ActionType 			TypeOfAction;		/**< When conditions are met, what to do  */
	[NTExposedArrayProperty("When to perform the action")]
	public ActionOnType         TypeOfOnAction;     /**< Select what detection actually means! */
	[NTExposedProperty("The speed the navigable will take on when performing its action (0< will be overriden as the same speed!")]
	public float				SpeedUponAction = -1;	/**< If the action is set to Freeze, this will be the speed the unit will take off again!*/

	private NavMeshAgent 		m_agent;			/**< The reference to a NavMeshAgent component that is attatched to the same game object */

	private float 				m_saveSpeed;		/**< If pause has been issued, this is the speed that will be saved before changing */
	
	public static Action<Navigable> OnPathEndReached;
	/**< Called when the navigable unit has reached the last node in its path */
	
	private int					m_navIndex = -1; 	/**< The current nav point index that the agent is on, initially the nav points are unset, so set to -1 */
	private bool				m_performingAction; /**< If the navigable unit is currently carrying out its action */
	private float 				m_originalSpeed;	/**< The original speed of this navigable unit (the speed of NavMeshComponent on awake) */
	private float				m_originalStoppingDistance; /**<The original stopping distance of this navigable unit (the speed of NavMeshComponent on awake) */
	private ParticleSystem 		m_dust;				/**< The dust that is activated if a vehicle is supposed to be moving but is not* */
	private int 				m_detectionCount;	/**< Amount of detections */
	private const float			k_timeIncrement = 1;/**< Multiplier to delta time to stop jarring effect between states calculated by time */
	private float				m_timer = float.MinValue;	/**< Timer to stop jarring effect between states */
	private Vector3				m_targetPosition;	/**< Vector3 position to make target position due to nav mesh difficulties */

	
	/**
	* @brief Gets the direction of the agent on the mesh
	*
	* @property Direction 
	* @return Vector
	* the direction of the agent on the mesh- if only vector available (zero)
	*/
	
	public Vector3 Direction
	{
		get{ return m_agent && m_agent.hasPath ? m_agent.desiredVelocity.normalized : Vector3.zero; }
	}

	/*
	 * @brief Gets the speed of the agent
	 *
	 * @property Speed
	 * @return float
	 * the current speed of the agent - if no agent then 0
	 */
	
	public float Speed
	{
		get{ return m_agent && m_agent.hasPath ? m_agent.velocity.magnitude : 0f; }
	}

	/**
	 * @brief True once the navigable unit has reached the last node in its path
	 *
	 * @property PathEndReached
	 */
	
	public bool PathEndReached { get; protected set; }

	/**
	  * This function is called on Awake to set any starting stats or retriev
	  * 
	  * @return void
	  */
	
	protected override void Awake()
	{
		base.Awake();
		m_agent = GetComponent<NavMeshAgent>();
		if(m_agent)
		{
			m_saveSpeed = m_agent.speed;
			m_originalSpeed = m_agent.speed;
			m_originalStoppingDistance = m_agent.stoppingDistance;

			// A negative SpeedUponAction means the action keeps the agent's own speed.
			if(SpeedUponAction < 0) SpeedUponAction = m_agent.speed;
		}


		// add all nav points if not already added!
		if( TypeOfNavigation != NavigationType.None && NavigationPoints.Length == 0)
		{
			// An empty list with a navigation type takes every NavPoint in the scene, in no set
			// order.
			NavigationPoints = FindObjectsOfType<NavPoint>();
		}

		// search for dust 
		GameObject dust = Find.GameObjectChildWithName(transform, "Dust", false, false);
		if(dust && dust.GetComponent<ParticleSystem>())
		{
			m_dust = dust.GetComponent<ParticleSystem>();
			m_dust.enableEmission = false;
		}
	}

	/**
	  * This function is called on start after Awake
	  * 
	  * @return void
	  */
	
	protected override void Start()
	{
		base.Start();
		PathEndReached = false;
		m_targetPosition = transform.position;
	}

	/**
	  * This function is called to reset the navigable unit to its starting attributes/point 
	  * 
	  * @return void
	  */
	
	public override void Reset(Nullable<Vector3> position = null, Nullable<Quaternion> rotation = null)
	{
		// Inactive units are skipped entirely, so they keep their old index and flags.
		if(!gameObject.activeSelf) return;
		
		m_detectionCount = 0;
		m_navIndex = -1;
		m_performingAction = false;
		PathEndReached = false;
		if(m_agent)
		{
			m_agent.speed = m_originalSpeed;
			m_agent.stoppingDistance = m_originalStoppingDistance;
			m_agent.enabled = true;
			m_agent.Resume();
			// The path is cleared so FixedUpdate picks a fresh nav point from index -1.
			m_agent.ResetPath();
		}

		base.Reset(position, rotation);
		// Refreshed after base.Reset because that may move the transform.
		m_targetPosition = transform.position;
	}

	/**
	  * This function is called every frame 
	  * 
	  * @return void
	  */
	
	protected override void Update()
	{
		// must call base function for targeting systems
		base.Update();

	}

	/**
	  * This function is called every in frame the physics are recalculated
	  * 
	  * @return void
	  */
	
	protected virtual void FixedUpdate()
	{
		// No navigation runs while paused, EMP'd or outside gameplay.
		if(m_paused || Empd || !GameplayManager.IsPlaying ) return;

		if(TypeOfNavigation != NavigationType.None && m_agent && m_agent.enabled)
		{
			// A frozen unit asks for no nav point, so it stays stopped until the action ends.
			if(m_performingAction && TypeOfAction == ActionType.Freeze)
			{
				// freeze and performing action? no need to get a nav point
			}
			// if we need a point, get one
			else if(!m_agent.hasPath || m_agent.isPathStale || m_agent.remainingDistance < m_agent.stoppingDistance)
			{
				NavPoint navPoint = GetNavPoint();
				// The stopping distance may have been changed by OverrideNavigationDestination and
				// is restored before each new point.
				m_agent.stoppingDistance = m_originalStoppingDistance; // reset stopping distance if in the case ActionType == Freeze

				if(navPoint)
				{
					m_agent.SetDestination(navPoint.transform.position);
				}
				else
				{
					// A null point ends movement, as at the end of a Normal route or with a lone
					// Random point.
					m_agent.Stop();
				}
			}
			else if(Status == State.Destroyed) // destroyed? turn of agent
			{
				m_agent.enabled = false;
			}

			// only emit if the agent is not stopped (must be stopped by juddering)
			if(m_dust)
			{
				// Dust shows only while the agent is close to full speed; the 0.05 margin stops
				// emission during small slowdowns.
				m_dust.enableEmission = m_agent.velocity.magnitude > m_agent.speed - 0.05f; // .05f stop spare dust!
			}
			// TargetPosition only follows the transform while the agent can move it, so other
			// units aim at the last recorded spot otherwise.
			m_targetPosition = transform.position;
		}
		// Without navigation the agent still moves the unit for OverrideNavigationDestination.
		else if(m_agent && m_agent.enabled)
		{
			m_targetPosition = transform.position;
		}
	}

	/**
	* This function is called when destroyed to clear certain features of this class
	*
	* @param attacker unit that destroyed this
	* @return void
	*/
	
	protected override void Destroyed(Unit attacker, WeaponType weaponType)
	{
		if(m_agent)
		{
			m_agent.enabled = false;
		}		

		base.Destroyed(attacker, weaponType);
	}
	
	/**
	 * This function is called when a detection event occurs
	 * 
	 * @param helicopter is the unit that is trying to be detected an AI Helicopter/chopper?
	 * @param freindly is the unit the oposite friendly state
	 * @param detected true pr false
	 * @return void
	*/
	
	public override void Detected(bool helicopter, bool freindly, bool detected = true)
	{
		base.Detected(helicopter, freindly, detected);
		if(!freindly)
		{
			// The count tracks overlapping hostile detectors; the action stays on until every one
			// has lost detection.
			m_detectionCount = detected ? m_detectionCount + 1 : m_detectionCount - 1;
			if(TypeOfOnAction == ActionOnType.Detection || TypeOfOnAction == ActionOnType.DetectionAndTargeted)
			{
				m_performingAction = m_detectionCount > 0;
				AlterAgent();
			}
		}
	}

	/**
	 * This function is called when a targeted event occurs
	 * 
	 * @param targeted true or false
	 * @return void
	*/
	
	public override void Targeted(bool targeted = true)
	{
		base.Targeted(targeted);
		// A change is ignored within one second of the last, stopping the action toggling each
		// frame.
		if((TypeOfOnAction == ActionOnType.Targeted || TypeOfOnAction == ActionOnType.DetectionAndTargeted) && targeted != m_performingAction && Time.time > m_timer)
		{
			m_timer = Time.time + k_timeIncrement;
			m_performingAction = targeted;
			AlterAgent();
		}
	}

	/**
	 * This method is called to alter the NavMeshAgent so that actions, speedups and destroyed etc can take effect
	 * 
	 * @return void
	*/
	
	private void AlterAgent()
	{
		if(!m_agent) return;

		if(m_performingAction && TypeOfAction == ActionType.Freeze)
		{
			m_agent.Stop();
			m_agent.speed = SpeedUponAction;
		}
		else if(m_performingAction && TypeOfAction == ActionType.Progress)
		{
			m_agent.speed = SpeedUponAction;
		}
		else if(m_performingAction)
		{
			m_agent.speed = SpeedUponAction;
			// Clearing the path makes FixedUpdate fetch the next point, which for Retreat steps
			// backwards.
			m_agent.ResetPath(); // no destination so it always grabs the next end point!
		}
		else
		{
			m_agent.speed = m_originalSpeed;
			// Resume undoes the Stop used by Freeze.
			m_agent.Resume();
		}


	}

	/**
	  * This function is called to get the next nav point based on navigation type
	  * 
	  * @return NavPoint 
	  * a nav point or null based on the nav type and end of route
	  */
	
	private NavPoint GetNavPoint()
	{
		switch (TypeOfNavigation)
		{
			case NavigationType.Normal:
				// Retreat walks back; index -1 returns null without raising the end event, so the
				// unit stops at the start. At either end the index stays put, so a later resume or
				// retreat steps on from there at once.
				if(m_performingAction && TypeOfAction == ActionType.Retreat ? m_navIndex < 0 : m_navIndex >= NavigationPoints.Length) return null;
				m_navIndex = m_performingAction && TypeOfAction == ActionType.Retreat ? --m_navIndex : ++m_navIndex;
				if (m_navIndex < NavigationPoints.Length && m_navIndex > -1)
				{
					return NavigationPoints[m_navIndex];
				}
				else if (m_navIndex == NavigationPoints.Length)
				{
					PathEndReached = true;
					if(OnPathEndReached != null) OnPathEndReached.Invoke(this);
				}

				return null;
			case NavigationType.Loop:
				if(m_performingAction && TypeOfAction == ActionType.Retreat)
				{
					m_navIndex--;
					if(m_navIndex < 0)
					{
						m_navIndex = NavigationPoints.Length-1;
					}
				}
				else
				{
					m_navIndex++;
					if(m_navIndex >= NavigationPoints.Length)
					{
						m_navIndex = 0;
					}
				}

				return NavigationPoints[m_navIndex];
			case NavigationType.Random:
				// A single point would make the loop below spin forever once it is already the
				// current index.
				if(NavigationPoints.Length == 1 && m_navIndex == 0)
				{
					return null;
				}

				int navIndex = m_navIndex;
				// Picks any index other than the current one so the unit never repeats a point.
				while(navIndex == m_navIndex)
				{
					navIndex = UnityEngine.Random.Range(0,NavigationPoints.Length);
				}
				m_navIndex = navIndex;
				return NavigationPoints[m_navIndex];
			case NavigationType.None:
				return null;
			default:
				return null;
		}
	}

	/**
	* This function is called when a pause event occurs, dont forget to call this in overriden methods! 
	*
	* @return void
	*/
	
	protected void PauseNavigation()
	{
		if(m_agent)
		{
			m_saveSpeed = m_agent.speed;
			// Stop and Resume are only called on an enabled agent with a path.
			if(m_agent.enabled && m_agent.hasPath)
			{
				m_agent.Stop();
			}
		}
	}
	
	/**
	* This function is called when a resume event occurs , dont forget to call this in overriden methods!
	*
	* @return void
	*/
	
	protected void ResumeNavigation()
	{
		if(m_agent)
		{
			m_agent.speed = m_saveSpeed;
			if(m_agent.enabled && m_agent.hasPath)
			{
				m_agent.Resume();
			}
		}
	}

	/**
	 * This method allows you to override the steering by the navigational system by feeding a new position
	 * 
	 * @param Vector3 new position to steer towards
	 * @param stoppingDistance distance to stop and freeze from target
	 * @return void
	 */
	
	protected void OverrideNavigationDestination(Vector3 position, Nullable<float> stoppingDistance = null)
	{
		if(m_agent && m_agent.enabled)
		{
			if(stoppingDistance.HasValue)
			{
				// Inside the stopping distance the agent halts instead of setting a destination.
				if (stoppingDistance.HasValue && Vector3.Distance(transform.position, position) < stoppingDistance.Value)
				{
					m_agent.Stop();
					return;
				}
				else
				{
					m_agent.stoppingDistance = stoppingDistance.Value;
				}
			}

			m_agent.SetDestination(position);
		}
	}

	/**
	 * This function is called to inform a pause event
	 * 
	 * @return void
	 */
	
	public override void Pause()
	{
		base.Pause();
		PauseNavigation();
	}

	/**
	 * This function is called to inform a resume event
	 * 
	 * @return void
	 */
	
	public override void Resume()
	{
		base.Resume();
		ResumeNavigation();
	}

	/**
	 * This function is called to inform a slow event
	 * 
	 * @param factor factor to slow by
	 * @return void
	 */
	
	public override void Slow(float factor)
	{
		base.Slow(factor);
		if(m_agent)
		{
			// The pre-slow speed is saved so ResumeNavigation can restore it.
			m_saveSpeed = m_agent.speed;
			m_agent.speed *= factor;
		}
	}

	/**
	  * @property TargetPosition getter method, overriden for navigational reasons
	  * 
	  * @return Vector3 
	  * target position of this navigable unit
	  */
	
	public override Vector3 TargetPosition
	{
		get{ return m_targetPosition; }
	}

}
