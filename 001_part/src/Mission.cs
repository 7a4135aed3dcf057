using UnityEngine;
using System;

	/// <summary>
	/// This Class will define how the missions will be run/evaluate both pass/fail
	/// While each scene will have several conditions under which the mission is a success
	/// or a failure---This class is used to define a GENERAL status of success/failed outcomes
	/// </summary>
	[AddComponentMenu("ElnoTec/Components/Mission")]
	[NTExposedClass("Mission")]
	public class Mission : MonoBehaviour, IPausable {
		public enum GameType {
			Destory = 0,
			Protect,
			ProtectConvoy,
			DestroyConvoy,
			Tutorial,
			Beacons,
			OrderedBeacons,
		};
		[Serializable]
		public enum TimerType {
			None = 0,
			Countdown,
			StopWatch,
		};
		
		/// <summary>
		/// Determines how this mission will play
		/// </summary>
		[NTExposedProperty("The gameplay type for this mission\nDestory- destory all targets with no alloted \nProtect- protect all targets for a set time period\nProtectConvoy- protect targets listed until they reach end\nDestroyConvoy- destroy all targets listed before one reaches end\nTutorial- complete tutorial\nBeacons- collect all flight beacons\nOrderedBeacons- collect the flight beacons in order\n")]
		public GameType GameplayType;
		/// <summary>
		/// The timing for this level
		/// </summary>
		[NTExposedProperty("The timer type for this mission")]
		public TimerType MissionTimer;
		/// <summary>
		/// The title of this mission
		/// </summary>
		[NTExposedProperty("Mission Title")]
		public string MissionTitle = "Mission";
		/// <summary>
		/// The text that will display on successful mission
		/// </summary>
		[NTExposedProperty("Mission Succeeded Title")]
		public string MissionSucceededTitle = "Mission Complete!";
		/// <summary>
		/// The text that will display on failed mission
		/// </summary>
		[NTExposedProperty("Mission Failed Title")]
		public string MissionFailedTitle = "Mission Failed!";
		/// <summary>
		/// The mission description displayed on fail/success
		/// </summary>
		[NTExposedProperty("The mission description (this will be displayed on fail/success")]
		public string Description = "Mission Description";
		/// <summary>
		/// The amount of time the mission gets for completion
		/// </summary>
		[NTExposedProperty("The mission time the player has to complete task (only used in countdown!)")]
		public int MissionTime = -1;
		/// <summary>
		/// Flags if this mission is crucial --- if it is the game will end as SOON AS this mission is failed
		/// </summary>
		[NTExposedProperty("Crucial missions MUST be completed or its imediate fail")]
		public bool IsCrucial = true;
		/// <summary>
		/// Special Mission Targets
		/// </summary>
		[NTExposedArrayProperty("All the targets relevant to the mission complete status")]
		public Destructible[] Targets;
		/// <summary>
		/// Special Mission Beacons
		/// </summary>
		[NTExposedArrayProperty("All the beacons relevant to the mission complete status")]
		public FlightBeacon[] Beacons;
		/// <summary>
		/// Special Mission tutorial for beginners
		/// </summary>
		[NTExposedArrayProperty("The tutorial to complete this mission")]
		public Tutorial MissionTutorial;
		/// <summary>
		/// Any zones to activate when this mission is initiated
		/// </summary>
		[NTExposedArrayProperty("Zones to activate when a mission starts")]
		public TriggerZone[] ActiveZonesOnStart;
		/// <summary>
		/// Any zones to deactivate when this mission is initiated
		/// </summary>
		[NTExposedArrayProperty("Zones to deactivate when a mission starts")]
		public TriggerZone[] InactiveZonesOnStart;
		/// <summary>
		/// Any zones to activate when this mission is over
		/// </summary>
		[NTExposedArrayProperty("Zones to activate when a mission finishes")]
		public TriggerZone[] ActiveZonesOnFinish;
		/// <summary>
		/// Any zones to deactivate when this mission is over
		/// </summary>
		[NTExposedArrayProperty("Zones to deactivate when a mission finishes")]
		public TriggerZone[] InactiveZonesOnFinish;
		
		/// <summary>
		/// This gets called when the mission is started
		/// </summary>
		public static Action<Mission> OnMissionStarted;
		/// <summary>
		/// This gets called when the mission gets a success clause
		/// </summary>
		public static Action<Mission> OnMissionSucceeded;
		/// <summary>
		/// This gets called when the mission gets a fail clause
		/// </summary>
		public static Action<Mission> OnMissionFailed;
		/// <summary>
		/// This gets called when a beacon is collected
		/// </summary>
		public static Action<int, int> OnBeaconCollected;
		/// <summary>
		/// This should return whether the mission was complete or not
		/// </summary>
		public bool? WasSuccessful { get; protected set; }
		/// <summary>
		/// Mission Countdown Timer
		/// </summary>
		public float? TimeLeft { get { return (m_gameTimer.HasValue) ? m_gameTimer : default(float?); } }
		/// <summary>
		/// Is this mission running embedded beacons
		/// </summary>
		public bool IsBeaconMission { get { return ((GameplayType == GameType.Beacons) || (GameplayType == GameType.OrderedBeacons)); } }
		/// <summary>
		/// Number of beacons
		/// </summary>
		public int BeaconsCollected { get; protected set; }
		
		/// <summary>
		/// Mission Length if countdown (or up for timer)
		/// </summary>
		float? m_gameTimer;
		/// <summary>
		/// This mission playing?
		/// </summary>
		bool m_playing;
		/// <summary>
		/// Has this mission started?
		/// </summary>
		bool m_started;
		/// <summary>
		/// The index of the beacon that must be gotten next
		/// </summary>
		int m_beaconIndex;
		/// <summary>
		/// In a paused state?
		/// </summary>
		bool m_paused;

		/// <summary>
		/// WasSuccessful stays null while undecided; the event handlers use non-null to ignore late
		/// events.
		/// </summary>
		private void Start() {
			WasSuccessful = null;
			
			// Static events; OnDestroy must remove exactly these or dead missions keep getting
			// called.
			GameplayManager.OnStateChanged += GameStateChangedEvent;
			Navigable.OnPathEndReached += NavigableReachesEndOfPathEvent;
			FlightBeacon.OnCollected += FlightBeaconCollectedEvent;
			
			// Registered only for tutorial missions with a tutorial set.
			if (GameplayType == GameType.Tutorial && MissionTutorial)
				MissionTutorial.OnFinished += TutorialFinishedEvent;
				
			BeaconsCollected = 0;
		}
		
		private void OnDestroy() {
			GameplayManager.OnStateChanged -= GameStateChangedEvent;
			Navigable.OnPathEndReached -= NavigableReachesEndOfPathEvent;
			FlightBeacon.OnCollected -= FlightBeaconCollectedEvent;
			if (GameplayType == GameType.Tutorial && MissionTutorial)
				MissionTutorial.OnFinished -= TutorialFinishedEvent;
		}
		
		/// <summary>
		/// Reset this mission!
		/// </summary>
		public void Reset() {
			WasSuccessful = null;
			m_gameTimer = null;
			m_started = false;
			m_beaconIndex = 0;
			BeaconsCollected = 0;
		}
		
		private void Update() {
			// game is paused or inactive, or this mission is already decided
			if (m_paused || ! m_playing || ! m_started || WasSuccessful != null)
				return;

			if (Debug.isDebugBuild) {
				if (Input.GetKeyDown(KeyCode.K)) {
					// destroy all targets immediately
					foreach (Destructible d in Targets) {
						// 1000 damage is a debug shortcut for killing every target at once.
						d.Hit(1000, Unit.NA, WeaponType.NA);
					}
				}
				if (Input.GetKeyDown(KeyCode.M))
					Succeeded();
			}
			
			// is this a mission to play with a countdown timer?
			if (MissionTimer == TimerType.Countdown) {
				// The first running frame only sets the start value, so time is counted from the
				// frame after StartMission.
				if (! m_gameTimer.HasValue)
					m_gameTimer = (float)MissionTime;
				else
					m_gameTimer -= Time.deltaTime;
			}
			// is this a mission to play with a general stopwatch timer?
			else if (MissionTimer == TimerType.StopWatch) {
				if (! m_gameTimer.HasValue)
					m_gameTimer = 0.0f;
				else
					m_gameTimer += Time.deltaTime;
			}
			
			// has this mission run out of time? check mission type to determine win/failure type
			if (MissionTimer == TimerType.Countdown && m_gameTimer.HasValue && m_gameTimer.Value < 0.0f) {
				switch (GameplayType) {
					case GameType.Destory:
					case GameType.DestroyConvoy:
					case GameType.Beacons:
					case GameType.OrderedBeacons:
						Failed();
						return;
					case GameType.Protect:
					case GameType.ProtectConvoy:
						Succeeded();
						return;
				}
			}
			
			// have all targets been blown up?
			bool allDead = true;
			foreach (Destructible item in Targets) {
				if (item.Damagable) {
					allDead = false;
					break;
				}
			}
			// An empty Targets array never ends the mission through this check.
			if (allDead && Targets.Length > 0) {
				// check mission type to determine win/failure type
				switch (GameplayType) {
					case GameType.Destory:
					case GameType.DestroyConvoy:
						Succeeded();
						break;
					case GameType.Protect:
					case GameType.ProtectConvoy:
						Failed();
						break;
				}
			}
		}
		
		/// <summary>
		/// Call this externally to begin a mission level
		/// </summary>
		public void StartMission() {
			// Guard makes repeated calls do nothing until Reset clears m_started.
			if (! m_started) {
				m_started = true;
				
				// turn on required activated zones, and deactivate those we need turned off
				foreach (TriggerZone item in ActiveZonesOnStart)
					item.ActivateZone();
				foreach (TriggerZone item in InactiveZonesOnStart)
					item.DeactivateZone();
				
				if (GameplayType == GameType.Beacons) {
					foreach (FlightBeacon beacon in Beacons) {
						beacon.gameObject.SetActive(true);
						beacon.Reset();
					}
				} else if (GameplayType == GameType.OrderedBeacons && Beacons.Length > 0) {
					m_beaconIndex = 0;
					Beacons[0].gameObject.SetActive(true);
					Beacons[0].Reset();
				}
				
				if (GameplayType == GameType.Tutorial && MissionTutorial)
					MissionTutorial.Play();
				
				if (OnMissionStarted != null)
					OnMissionStarted(this);
			}
		}
		
		/// <summary>
		/// Called when a mission is declared as failed
		/// </summary>
		private void Failed() {
			WasSuccessful = false;
			
			// turn on required activated zones, and deactivate those we need turned off
			foreach (TriggerZone item in ActiveZonesOnFinish)
				item.ActivateZone();
			foreach (TriggerZone item in InactiveZonesOnFinish)
				item.DeactivateZone();
			
			if (OnMissionFailed != null)
				OnMissionFailed(this);

			// Clearing m_playing stops Update from calling Failed or Succeeded again on later
			// frames.
			m_playing = false;
		}
		
		/// <summary>
		/// Called when a mission is declared as succeeded
		/// </summary>
		private void Succeeded() {
			WasSuccessful = true;
			
			// turn on required activated zones, and deactivate those we need turned off
			foreach (TriggerZone item in ActiveZonesOnFinish)
				item.ActivateZone();
			foreach (TriggerZone item in InactiveZonesOnFinish)
				item.DeactivateZone();
			
			if (OnMissionSucceeded != null)
				OnMissionSucceeded(this);

			m_playing = false;
		}
		
		#region Notification functions
		
		private void GameStateChangedEvent(GameStatus gameState) {
			m_playing = (gameState == GameStatus.Playing);
		}
		
		private void NavigableReachesEndOfPathEvent(Navigable navigable) {
			// Once decided, convoy arrivals no longer change the outcome.
			if (WasSuccessful != null)
				return;
				
			if (GameplayType == GameType.ProtectConvoy) {
				foreach (Destructible item in Targets) {
					// Any living Navigable target that has reached its path end decides the
					// mission; the navigable argument itself is not used.
					if (item.Damagable && item is Navigable && (item as Navigable).PathEndReached) {
						Succeeded();
						return;
					}
				}
			} else if (GameplayType == GameType.DestroyConvoy) {
				foreach (Destructible item in Targets) {
					if (item.Damagable && item is Navigable && (item as Navigable).PathEndReached) {
						Failed();
						return;
					}
				}
			}
		}
		
		private void FlightBeaconCollectedEvent(FlightBeacon beacon) {
			// Only this mission's beacons count. Counted before the outcome check, so beacons picked
			// up after the mission ends still raise the count.
			if (Array.IndexOf(Beacons, beacon) < 0)
				return;
			++BeaconsCollected;
			if (OnBeaconCollected != null)
				OnBeaconCollected(BeaconsCollected, Beacons.Length);
			
			if (WasSuccessful != null)
				return;
		
			if (GameplayType == GameType.Beacons) {
				foreach (FlightBeacon item in Beacons) {
					if (item.Status != FlightBeacon.BeaconStatus.Collected)
						return;
				}
				Succeeded();
			} else if (GameplayType == GameType.OrderedBeacons && beacon == Beacons[m_beaconIndex]) {
				++m_beaconIndex;
				// Collecting the last beacon wins; e.g. with 3 beacons the index reaches 3 and the
				// mission succeeds.
				if (m_beaconIndex >= Beacons.Length)
					Succeeded();
				else {
					Beacons[m_beaconIndex].gameObject.SetActive(true);
					Beacons[m_beaconIndex].Reset();
				}
			}
		}
		
		private void TutorialFinishedEvent() {
			Succeeded();
		}
		
		#endregion
		
		#region IPausable implementation

		public void Pause ()
		{
			m_paused = true;
		}

		public void Resume ()
		{
			m_paused = false;
		}

		public void Slow (float factor)
		{
		}		
		
		#endregion
	}
