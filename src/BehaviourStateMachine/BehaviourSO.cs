/*
 * Runs a unit's behaviour as a graph of State nodes, EventInput nodes and Transition links.
 * CreateInstance copies a template so each unit gets its own nodes, and Initialise must set the
 * unit before StartBehaviour runs. StartBehaviour enters the starting state and starts a coroutine
 * on the unit that updates the current state every frame and checks its outgoing transitions at
 * the state's interval. Unit triggers can also switch state through matching EventInput nodes.
 * Named float flags are shared with the queries that guard transitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NodeTree;
using UnityEngine;

namespace BehaviourStateMachine 
{
	[CreateAssetMenu(fileName = "New Behaviour", menuName = "Behaviour State Machine")]
	public class BehaviourSO : NodeTreeBase 
	{
		UnitController _controlledUnit;
        Coroutine _lifecycle;

        State _currentState;

		/// <summary>
		/// The subset of nodes that are EventInput nodes, kept in step by CreateNewNode and
		/// DeleteNode so triggers are matched without scanning every node.
		/// </summary>
		[SerializeField]List<NodeInfo> _eventInputInfos = new List<NodeInfo>();

		UnitsHandler _unitsHandler;

		/// <summary>
		/// Last engagement value reported through OnEngagedWithPlayer; it changes only in
		/// SwitchState and StopBehaviour.
		/// </summary>
		bool _engagedWithPlayer;
		public event Action<bool> OnEngagedWithPlayer;
		public event Action<string> OnBehaviourMessage;

		public bool IsBehaviourActive => _isBehaviourActive;
		public State CurrentState => _currentState;
        public bool OverrideDoNotPatrol { get; set; }



		[SerializeField]List<BehaviourFlag> _flags = new List<BehaviourFlag>();
		public event Action<BehaviourFlag> OnFlagChanged;

		UnitController _playerTargetOverride;
		public UnitController PlayerTargetOverride
		{
			get => _playerTargetOverride;
			set
			{
				_playerTargetOverride = value;
			}
		}


		PlayerController _playerCached;
		/// <summary>
		/// With no override, a unit that is not friendly compares the player's distance with that
		/// of the unit GetClosestActive returns for true and takes the nearer, or the player if
		/// that search finds nothing. Example: player 4 away, other unit 6 away gives the player; a
		/// tie goes to the other unit because the test is strict. A friendly unit gets the
		/// GetClosestActive result for false, which can be null. The player and UnitsHandler are
		/// looked up once and cached.
		/// </summary>
		public UnitController PlayerTargetUnit 
		{
			get
			{
				if (_playerTargetOverride != null)
				{
					return _playerTargetOverride;
				}
				if (_playerCached == null)
				{
					_playerCached = SceneController.Instance.Player;
				}
				if (_unitsHandler == null)
				{
					_unitsHandler = UnitsHandler.Instance;
				}

				
				
				Vector2 selfPos = _controlledUnit.transform.position;
				if (!_controlledUnit.IsFriendly)
				{
					UnitController closestFriendly = _unitsHandler.GetClosestActive(selfPos, out float closestFriendlyDistance, true);
					if (closestFriendly == null)
					{
						return _playerCached;
					}
					if (Vector2.Distance(_playerCached.transform.position, selfPos) < closestFriendlyDistance)
					{
						return _playerCached;
					}
					return closestFriendly;
				}
				else
				{
					return _unitsHandler.GetClosestActive(selfPos, out _, false);
				}
			}
		}

		const string k_enragedFlagKey = "isEnraged";

		/// <summary>
		/// Outgoing links of the current state, refreshed on each switch so the update loop does
		/// not look them up every frame.
		/// </summary>
		List<LinkBase> _nextLinksCache = new List<LinkBase>();
		bool _isBehaviourActive;

		/// <summary>
		/// Instantiate copies the asset, then each node, event input and link is replaced by a copy
		/// of the template's object at the same index, so both lists must line up index for index.
		/// States and transitions are then deep-cloned with the new instance as their parent.
		/// </summary>
		public static BehaviourSO CreateInstance(BehaviourSO template)
		{
			BehaviourSO instance = Instantiate(template);
			for (int i = 0; i < instance._nodeInfos.Count; i++)
			{
				instance._nodeInfos[i].Node = Instantiate(template._nodeInfos[i].Node);
				
				State state = instance._nodeInfos[i].Node as State;
				if (state != null)
				{
					state.DeepClone(instance);
				}
			}

			for (int i = 0; i < instance._eventInputInfos.Count; i++)
			{
				instance._eventInputInfos[i].Node = Instantiate(template._eventInputInfos[i].Node);

				EventInput input = instance._eventInputInfos[i].Node as EventInput;
				if (input != null)
				{
					input.DeepClone();
				}
			}
			for (int i = 0; i < instance._links.Count; i++)
			{
				instance._links[i] = Instantiate(template._links[i]);
				(instance._links[i] as Transition).DeepClone(instance);
			}

			return instance;
		}

		public void Initialise(UnitController targetUnit, bool autoRun)
		{
			_controlledUnit = targetUnit;
			if (autoRun)
			{
				StartBehaviour();
			}
		}

		//has to start after pre-initialised
		public void StartBehaviour()
        {
			_isBehaviourActive = true;

			_controlledUnit.OnBehaviourTriggerInvoked += OnBehaviourTrigger;
            _currentState = GetStartingNode().Node as State;
            _currentState.StartState(_controlledUnit);
            // StopCoroutine must later be called on the same unit, which is why StopBehaviour goes
            // through _controlledUnit.
            _lifecycle = _controlledUnit.StartCoroutine(CBehaviourUpdate());
        }

        /// <summary>
        /// The current state sees the trigger first. Then the first EventInput with this trigger
        /// whose connected transition validates moves the graph to that transition's end node, and
        /// the method returns after that one switch. Transitions here are validated with a null
        /// state.
        /// </summary>
        void OnBehaviourTrigger(EventInput.EStateTrigger trigger)
        {
			if (_currentState != null)
			{
				_currentState.OnStateTriggerReceived(trigger);
			}
			for (int i = 0; i < _eventInputInfos.Count; i++)
			{
				NodeInfo eventInfo = _eventInputInfos[i];
				EventInput eventInput = eventInfo.Node as EventInput;
				if (eventInput.Trigger == trigger)
				{
					var connectedLinks = GetConnectedLinks(eventInfo, 1);
					for (int j = 0; j < connectedLinks.Count; j++)
					{
						Transition transition = connectedLinks[j] as Transition;
						if (transition.Validate(null, _controlledUnit))
						{
							State next = (State)GetNodeInfo(transition.NodeEndID).Node;

							SwitchState(next);
							return;
						}
					}
				}
			}
		}

        /// <summary>
        /// The first transition check waits one interval, since the timer starts at the current
        /// time; an interval of zero or less checks every frame. Example: interval 0.1 and last
        /// check at 5.0 mean the next check runs on the first frame after 5.1.
        /// </summary>
        IEnumerator CBehaviourUpdate() 
        {
			_nextLinksCache = GetConnectedLinks(GetNodeInfo(_currentState), 1);
			float lastLinkCheckTime = Time.time;
            while (true)
            {
                _currentState.Update();

				if (_currentState.TransitionCheckInterval <= 0 || Time.time > lastLinkCheckTime + _currentState.TransitionCheckInterval)
				{
					lastLinkCheckTime = Time.time;
					for (int i = 0; i < _nextLinksCache.Count; i++)
					{
						Transition transition = _nextLinksCache[i] as Transition;
						// The loop stops after a switch, so the new state's transitions are
						// checked from the start on a later frame.
						if (transition.Validate(_currentState, _controlledUnit))
						{
							State next = (State)GetNodeInfo(transition.NodeEndID).Node;

							SwitchState(next);
							break;
						}
					}
				}

				yield return null;
            }
        }
        
		/// <summary>
		/// Undoes StartBehaviour: unsubscribes, stops the loop, ends the current state, and reports
		/// false to listeners if engagement was last reported as true.
		/// </summary>
		public void StopBehaviour()
		{
			_isBehaviourActive = false;

			_controlledUnit.OnBehaviourTriggerInvoked -= OnBehaviourTrigger;

			if (_lifecycle != null)
			{
				_controlledUnit.StopCoroutine(_lifecycle);
				_lifecycle = null;
			}

			if (_currentState != null)
			{
				_currentState.EndState();
				_currentState = null;
			}

			if (_engagedWithPlayer)
			{
				_engagedWithPlayer = false;
				OnEngagedWithPlayer?.Invoke(_engagedWithPlayer);
			}
		}
		

		/// <summary>
		/// Falls back to the first node when the base finds no starting node; with no nodes it
		/// returns null.
		/// </summary>
		public override NodeInfo GetStartingNode() 
		{
			NodeInfo node = base.GetStartingNode();
			if (node == null && _nodeInfos.Count > 0)
			{
				node = _nodeInfos[0];
			}
			return node;
		}

		public override NodeInfo CreateNewNode<T>(Vector2 position)
		{
			NodeInfo nodeInfo = base.CreateNewNode<T>(position);
			if (nodeInfo.Node is EventInput)
			{
				_eventInputInfos.Add(nodeInfo);
			}
			return nodeInfo;
		}


		/// <summary>
		/// Only State and EventInput can be created; any other type logs an error and yields null.
		/// </summary>
		protected override NodeBase CreateNodeInstance<T>()
		{
            Type t = typeof(T);
            if(t == typeof(State))
            {
                return ScriptableObjectNestable.CreateNestedInstance<State>(this, "State");
            }
			if (t == typeof(EventInput))
			{
				return ScriptableObjectNestable.CreateNestedInstance<EventInput>(this, "EventInput");
			}
			Debug.LogError("Invalid type input for node creation.");
			return null;
		}

		public override void DeleteNode(NodeInfo target)
		{
			// Also drops the node from the event input list before the base removes it.
			if (target.Node is EventInput)
			{
				for (int i = 0; i < _eventInputInfos.Count; i++)
				{
					NodeInfo eventInput = _eventInputInfos[i];
					if (eventInput.Node == target.Node)
					{
						_eventInputInfos.Remove(eventInput);
					}
				}
			}
			base.DeleteNode(target);
		}

		protected override LinkBase CreateLinkInstance()
		{
			return ScriptableObjectNestable.CreateNestedInstance<Transition>(this, "Transition");
		}


		/// <summary>
		/// NotCombat is read before the old state ends, and the engagement event fires only when it
		/// differs across the switch. Example: leaving a state with NotCombat true for one with
		/// false reports engaged as true. The link cache is refreshed before the new state starts.
		/// </summary>
		void SwitchState(State nextState)
        {
			var prevState = _currentState;
			bool notCombatPreAssert = prevState.NotCombat;
			_currentState.EndState();
            _currentState = nextState;
			_nextLinksCache = GetConnectedLinks(GetNodeInfo(_currentState), 1);
			_currentState.StartState(_controlledUnit);

			if (_currentState.NotCombat != notCombatPreAssert)
			{
				_engagedWithPlayer = !_currentState.NotCombat;
				OnEngagedWithPlayer?.Invoke(_engagedWithPlayer);
			}
		}

		public void SendMessageToUnit(string message)
		{
			OnBehaviourMessage?.Invoke(message);
		}

		/// <summary>
		/// Creates the flag on first use, then sets it and raises OnFlagChanged even when the value
		/// is unchanged.
		/// </summary>
		public void SetFlag(string key, float value)
		{
			BehaviourFlag flag = GetFlag(key);
			if (flag == null)
			{
				flag = new BehaviourFlag(key);
				_flags.Add(flag);
			}

			flag.Value = value;
			OnFlagChanged?.Invoke(flag);
		}

		/// <summary>
		/// Linear search returning the first flag with the key, or null.
		/// </summary>
		public BehaviourFlag GetFlag(string key)
		{
			for (int i = 0; i < _flags.Count; i++)
			{
				if (_flags[i].Key == key)
				{
					return _flags[i];
				}
			}
			return null;
		}

		public void SetEnraged(bool value)
		{
			// Stored as 1 or 0 under the enraged key so flag queries can test it.
			SetFlag(k_enragedFlagKey, value ? 1 : 0);
		}
    }
}
