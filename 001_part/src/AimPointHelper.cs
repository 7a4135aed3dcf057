using UnityEngine;

/// <summary>
/// Class that derives from aim point and extends functionality to include textures and other effects
/// </summary>
[NTExposedClass("Aim Point Helper", "Unlike the aim point this will alter its textures depending upon input")]
[AddComponentMenu("ElnoTec/Components/Aim Point Helper")]
public class AimPointHelper : AimPoint
{
	private enum State
	{
		NotTouching,
		Touching,
		Moving
	}

	[NTExposedProperty("The material shown when the user is touching the screen with movement (only active when flying)")]
	public Material MovingMaterial;
	[NTExposedProperty("The material shown when the user is touching the screen but not moving (only active when flying)")]
	public Material TouchingMaterial;
	[NTExposedProperty("The material shown when the user is not touching the screen (only active when flying)")]
	public Material NotTouchingMaterial;

	[NTExposedProperty("Particle effect to encourage movement of the aim point (not shown when moving!)")]
	public ParticleSystem MovementEffect;
	[NTExposedProperty("Particle effect to encourage players to touch the aim point (not shown when moving!)")]
	public ParticleSystem NotTouchingEffect;

	private bool m_helperActive = true;	// Should the helper be active?

	[NTExposedProperty("Rotation effect speed")]
	public float MovementEffectSpeed = 100.0f;
	[NTExposedProperty("The radius in which the aim helper is active")]
	public float ActiveRadius = 2.75f;

	private State? m_status;	// State of the sprite. Used for colouring etc
	/// <summary>
	/// Kept so deactivating the helper can restore the circle's look.
	/// </summary>
	private Material m_originalMaterial;	// Original material, used as opposed to no material
	private MeshRenderer m_renderer;

	protected override void Awake()
	{
		base.Awake();
		// m_circle must have been found by base.Awake, otherwise this throws.
		m_renderer = m_circle.GetComponent<MeshRenderer>();
		m_originalMaterial = m_renderer.material;

		Tutorial.OnTutorialStarted += TutorialStartedEvent;
	}

	// On destroy make sure the event handlers are removed
	protected override void OnDestroy()
	{
		base.OnDestroy();
		Tutorial.OnTutorialStarted -= TutorialStartedEvent;
	}

	public override void Reset()
	{
		base.Reset();
		m_helperActive = true;
		if (MovementEffect)
		{
			MovementEffect.Stop();
			MovementEffect.Clear();
		}
		if (NotTouchingEffect)
		{
			NotTouchingEffect.Stop();
			NotTouchingEffect.Clear();
		}
	}

	// Update is called once per frame
	protected override void Update()
	{
		base.Update();

		// base.Update runs first so the compasses keep turning even when the helper is off.
		if (m_paused || !m_helperActive) return;

		if (m_status == State.Touching && MovementEffect && MovementEffect.isPlaying)
		{
			MovementEffect.transform.RotateAround(transform.position, Vector3.up, MovementEffectSpeed * Time.deltaTime);
			// The spin is tracked both by orbiting the effect and by rotating its particles, with
			// degrees turned to radians for startRotation.
			MovementEffect.startRotation += Mathf.Deg2Rad * (MovementEffectSpeed * Time.deltaTime);
		}
	}

	/// <summary>
	/// Called when the tutorial starts
	/// </summary>
	private void TutorialStartedEvent(Tutorial tutorial)
	{
		if (tutorial.UseAimHelper)
		{
			ActivateHelper();
		}
		else
		{
			DeactivateHelper();
		}
	}

	/// <summary>
	/// Deactivate the aim point helper
	/// </summary>
	public void DeactivateHelper()
	{
		m_helperActive = false;
		m_renderer.material = m_originalMaterial;
		if (MovementEffect)
		{
			MovementEffect.Stop();
			MovementEffect.Clear();
		}
		if (NotTouchingEffect)
		{
			NotTouchingEffect.Stop();
			NotTouchingEffect.Clear();
		}
	}

	/// <summary>
	/// Activate the aim point helper
	/// </summary>
	public void ActivateHelper()
	{
		m_helperActive = true;
		m_status = null;
		ChangeState(State.NotTouching);
	}

	private void ChangeState(State state)
	{
		// ActivateHelper clears the recorded state, so the first change after it always applies.
		if (!m_helperActive) return;

		// Materials and effects change only on a real transition, so repeated Place calls do not
		// restart the particles.
		if (state != m_status)
		{
			switch (state)
			{
				case State.Touching:
					m_renderer.material = TouchingMaterial;
					if (MovementEffect)
					{
						MovementEffect.Play();
					}
					if (NotTouchingEffect)
					{
						NotTouchingEffect.Stop();
						NotTouchingEffect.Clear();
					}
					break;
				case State.NotTouching:
					m_renderer.material = NotTouchingMaterial;
					if (MovementEffect)
					{
						MovementEffect.Stop();
						MovementEffect.Clear();
					}
					if (NotTouchingEffect)
					{
						NotTouchingEffect.Play();
					}
					break;
				case State.Moving:
					m_renderer.material = MovingMaterial;
					if (MovementEffect)
					{
						MovementEffect.Stop();
						MovementEffect.Clear();
					}
					if (NotTouchingEffect)
					{
						NotTouchingEffect.Stop();
						NotTouchingEffect.Clear();
					}
					break;
			}

			m_status = state;
		}
	}


	/// <summary>
	/// Override to replace original material with a new one
	/// </summary>
	/// <param name="position"></param>
	public override void Place(Vector3 position)
	{
		// This duplicates the base placement rather than calling it, so a change to AimPoint.Place
		// must be copied here.
		position.y = HeightAtPoint(position);
		m_position = position;

		// Check the distance from the helicopter if we are greater than a certain distance don't do the anything
		// The movement of the aim point will be able to be seen
		float distanceFromHelicopter = Vector3.Distance(m_helicopter.transform.position, m_position.Value);
		// Beyond ActiveRadius, e.g. 3 units away with the default 2.75, the state is Moving and
		// the encouragement effects stop.
		ChangeState(distanceFromHelicopter > ActiveRadius ? State.Moving : State.Touching);
	}

	/// <summary>
	/// Override to add another material
	/// </summary>
	public override void Release()
	{
		Stop();
		// The base Release is not called, so Stop is invoked directly before the state change.
		ChangeState(State.NotTouching);
	}
}
