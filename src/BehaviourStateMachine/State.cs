/*
 * A graph node that runs three lists of actions. StartState stores the unit and runs the enter
 * actions once, Update runs the update actions each frame, and EndState runs the exit actions and
 * then resets every action. Completion is latched once all update actions report complete and is
 * cleared by ResetComplete, which adding or deleting an action also calls. DeepClone gives a
 * cloned behaviour its own copy of every action.
 */
using System.Collections.Generic;
using NodeTree;
using UnityEngine;

namespace BehaviourStateMachine
{
	public class State : NodeBase
	{
		[SerializeField]
		string _stateName = "New State";
		/// <summary>
		/// Seconds between transition checks in the behaviour's update loop; zero or less checks
		/// every frame.
		/// </summary>
		[SerializeField]
		float _transitionCheckInterval = 0.1f;

		[SerializeField]
		List<StateActionBase> _actionsEnter = new List<StateActionBase>();
		[SerializeField]
		List<StateActionBase> _actionsUpdate = new List<StateActionBase>();
		[SerializeField]
		List<StateActionBase> _actionsExit = new List<StateActionBase>();

		/// <summary>
		/// Cached parent; the ParentTree setter keeps it in step and ParentBehaviour fills it
		/// lazily otherwise.
		/// </summary>
		BehaviourSO _behaviour;
		UnitController _unit;

		public UnitController Unit => _unit;
		public string StateName => _stateName;

		public List<StateActionBase> ActionsEnter => _actionsEnter;
		public List<StateActionBase> ActionsUpdate => _actionsUpdate;
		public List<StateActionBase> ActionsExit => _actionsExit;

		/// <summary>
		/// Stays true once set until ResetComplete.
		/// </summary>
		bool _isCompleted;
		public float TransitionCheckInterval => _transitionCheckInterval;
		/// <summary>
		/// When two states differ here, switching between them raises the behaviour's engagement
		/// event.
		/// </summary>
		[SerializeField]
		bool _notCombat;
		public bool NotCombat => _notCombat;

		public override NodeTreeBase ParentTree
		{ 
			get => base.ParentTree; 
			set
			{
				base.ParentTree = value;
				_behaviour = value as BehaviourSO;
			}
		}

		public BehaviourSO ParentBehaviour
		{
			get
			{
				if (_behaviour == null)
				{
					_behaviour = ParentTree as BehaviourSO;
				}
				return _behaviour;
			}
		}


		/// <summary>
		/// Returns true once every update action is complete, and at once if there are none; a true
		/// result is latched so later calls skip the scan.
		/// </summary>
		public bool GetIsComplete()
		{
			if (_isCompleted)
			{
				return true;
			}

			for (int i = 0; i < _actionsUpdate.Count; i++)
			{
				if (!_actionsUpdate[i].IsCompleted)
				{
					return false;
				}
			}
			_isCompleted = true;
			return true;
		}

		public void ResetComplete()
		{
			_isCompleted = false;

			for (int i = 0; i < _actionsEnter.Count; i++)
			{
				_actionsEnter[i].Reset();	
			}

			for (int i = 0; i < _actionsUpdate.Count; i++)
			{
				_actionsUpdate[i].Reset();
			}

			for (int i = 0; i < _actionsExit.Count; i++)
			{
				_actionsExit[i].Reset();
			}
		}

        /// <summary>
        /// The unit is stored before the enter actions run so they can read Unit.
        /// </summary>
        public void StartState(UnitController unit)
        {
            _unit = unit;
            OnEnter();
        }
		public void EndState()
        {
            OnExit();

			// Resetting after the exit actions leaves the same State object fresh for its next
			// entry.
			ResetComplete();
        }
		
		public void OnStateTriggerReceived(EventInput.EStateTrigger trigger)
        {
			for (int i = 0; i < _actionsUpdate.Count; i++)
			{
				var item = _actionsUpdate[i];
				// Only actions that wait for a state trigger are told about it.
				if (item is StateActionWaitForStateTrigger)
				{
					(item as StateActionWaitForStateTrigger).OnTriggerReceived(trigger);
				}
			}
		}

        void OnEnter()
        {
			for (int i = 0; i < _actionsEnter.Count; i++)
			{
				// Enter actions use the same OnUpdate call as update actions but run once per
				// entry.
				_actionsEnter[i].OnUpdate(this);
			}
		}

		public void Update()
		{
			for (int i = 0; i < _actionsUpdate.Count; i++)
			{
				_actionsUpdate[i].OnUpdate(this);
			}
		}
		void OnExit()
		{
			for (int i = 0; i < _actionsExit.Count; i++)
			{
				_actionsExit[i].OnUpdate(this);
			}
		}

		/// <summary>
		/// Resetting clears the latched completion so a new, unfinished action is taken into
		/// account.
		/// </summary>
		public void AddActionEnter<T>() where T : StateActionBase
		{
			StateActionBase newInstance = ScriptableObjectNestable.CreateNestedInstance<T>(this, typeof(T).ToString());

			_actionsEnter.Add(newInstance);
			ResetComplete();
		}
		public void AddActionUpdate<T>() where T : StateActionBase
		{
			StateActionBase newInstance = ScriptableObjectNestable.CreateNestedInstance<T>(this, typeof(T).ToString());

			_actionsUpdate.Add(newInstance);
			ResetComplete();
		}
		public void AddActionExit<T>() where T : StateActionBase
		{
			StateActionBase newInstance = ScriptableObjectNestable.CreateNestedInstance<T>(this, typeof(T).ToString());

			_actionsExit.Add(newInstance);
			ResetComplete();
		}

		public void DeleteAllActions()
		{
			// Iterates backwards because each deletion removes an item from the list being walked;
			// enter actions are not touched here.
			for (int i = _actionsUpdate.Count - 1; i >= 0; i--)
			{
				DeleteActionUpdate(_actionsUpdate[i]);
			}
			for (int i = _actionsExit.Count - 1; i >= 0; i--)
			{
				DeleteActionExit(_actionsExit[i]);
			}
		}

		public void DeleteActionEnter(int actionIndex)
		{
			DeleteActionEnter(_actionsEnter[actionIndex]);
		}
		/// <summary>
		/// Removes the action from the list before deleting its nested asset, then clears
		/// completion.
		/// </summary>
		public void DeleteActionEnter(StateActionBase action)
		{
			_actionsEnter.Remove(action);
			action.DeleteNestable();
			ResetComplete();
		}

		public void DeleteActionUpdate(int actionIndex)
		{
			DeleteActionUpdate(_actionsUpdate[actionIndex]);
		}
		public void DeleteActionUpdate(StateActionBase action)
		{
			_actionsUpdate.Remove(action);
			action.DeleteNestable();
			ResetComplete();
		}

		public void DeleteActionExit(int actionIndex)
		{
			DeleteActionExit(_actionsExit[actionIndex]);
		}
		public void DeleteActionExit(StateActionBase action)
		{
			_actionsExit.Remove(action);
			action.DeleteNestable();
			ResetComplete();
		}

		/// <summary>
		/// Sets the parent first so _behaviour points at the new behaviour before the actions are
		/// copied.
		/// </summary>
		public void DeepClone(BehaviourSO newParent)
		{
			ParentTree = newParent;
			DeepClone();
		}

		/// <summary>
		/// Each action is replaced by its own copy, which is then deep-cloned in turn.
		/// </summary>
		public override void DeepClone()
		{
			base.DeepClone();

			for (int i = 0; i < _actionsEnter.Count; i++)
			{
				_actionsEnter[i] = Instantiate(_actionsEnter[i]);

				_actionsEnter[i].DeepClone();
			}
			for (int i = 0; i < _actionsUpdate.Count; i++)
			{
				_actionsUpdate[i] = Instantiate(_actionsUpdate[i]);

				_actionsUpdate[i].DeepClone();
			}

			for (int i = 0; i < _actionsExit.Count; i++)
			{
				_actionsExit[i] = Instantiate(_actionsExit[i]);

				_actionsExit[i].DeepClone();
			}
		}

		/// <summary>
		/// Actions are deleted before the node's own nested asset.
		/// </summary>
		public override void DeleteNestable()
		{
			DeleteAllActions();
			base.DeleteNestable();
		}
	}
}
