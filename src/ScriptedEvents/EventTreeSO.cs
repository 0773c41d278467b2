using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace ScriptedEvents
{
    /// <summary>
    /// A graph of scripted events. A running copy starts at its starting event; when an event
    /// completes, every outgoing transition whose query sets pass starts its target event, so
    /// branches run side by side (Event_General_WaitForEvents joins them again). An
    /// Event_General_NextEventPicker starts only the one target it picks. The tree is completed
    /// when no event is left running.
    /// </summary>
    [CreateAssetMenu(fileName = "Event Tree - New", menuName = "Event System/Event Tree")]
    public class EventTreeSO : NodeTree.NodeTreeBase
    {
        /// <summary>
        /// The bool is true when the tree ran its events to the end, and false when it could not
        /// run at all (no starting event). Raised one frame late when the tree ends inside Run, so
        /// callers of EventTreeFacade.RunEventTree can still subscribe to the returned instance.
        /// </summary>
        public event Action<EventTreeSO, bool> OnEventTreeCompleted;

        private EventTreeFacade _runner;

        private List<EventBase> _runningEvents;

        private bool _starting;
        private int _eventsStarting;
        private bool _finished;


        public void Run(EventTreeFacade runner)
        {
            _runner = runner;
            _runningEvents = new List<EventBase>();
            _finished = false;

            _starting = true;

            NodeTree.NodeInfo startingNode = GetStartingNode();
            EventBase startingEvent = startingNode != null ? startingNode.Node as EventBase : null;
            if (startingEvent == null)
            {
                Debug.LogWarning($"{nameof(EventTreeSO)}::{nameof(Run)}() - event tree {name} has no starting event");
                FinishEventTree(false);
            }
            else
            {
                StartEvent(startingEvent);
                FinishEventTreeIfDone();
            }

            _starting = false;
        }


        /// <summary>
        /// Starts the event at once, so a successor starts before the next sibling does. An event
        /// already running is not started twice; a completed one runs again only when it is
        /// repeatable.
        /// </summary>
        private void StartEvent(EventBase eventNode)
        {
            if (eventNode == null)
            {
                return;
            }

            if (_runningEvents.Contains(eventNode))
            {
                return;
            }

            if (eventNode.Completed && !eventNode.Repeatable)
            {
                return;
            }

            _runningEvents.Add(eventNode);
            // Subscribed before Run, since an event may complete inside it.
            eventNode.OnCompleted += OnEventCompleted;
            _eventsStarting++;
            eventNode.Run(this, _runner);
            _eventsStarting--;
        }

        /// <summary>
        /// Only the outermost call checks, so the tree cannot look finished while a sibling still
        /// waits to start.
        /// </summary>
        private void FinishEventTreeIfDone()
        {
            if (_eventsStarting == 0 && !_finished && _runningEvents.Count == 0)
            {
                FinishEventTree(true);
            }
        }


        private void OnEventCompleted(EventBase eventNode)
        {
            // Unsubscribe first, so a repeated completion cannot move the tree on twice.
            eventNode.OnCompleted -= OnEventCompleted;
            _runningEvents.Remove(eventNode);

            if (_finished)
            {
                return;
            }

            List<EventBase> nextEvents = GetValidNextEvents(eventNode);

            Event_General_NextEventPicker picker = eventNode as Event_General_NextEventPicker;
            if (picker != null)
            {
                // The picker chooses one of the valid targets; with none there is nothing to pick.
                if (nextEvents.Count > 0)
                {
                    StartEvent(picker.GetCustomNextEvent(nextEvents));
                }
            }
            else
            {
                for (int i = 0; i < nextEvents.Count; i++)
                {
                    StartEvent(nextEvents[i]);
                }
            }

            FinishEventTreeIfDone();
        }

        /// <summary>
        /// Targets of the outgoing links whose query sets pass, in link order. A plain link with no
        /// query sets always passes.
        /// </summary>
        private List<EventBase> GetValidNextEvents(EventBase eventNode)
        {
            List<EventBase> nextEvents = new List<EventBase>();

            NodeTree.NodeInfo nodeInfo = GetNodeInfo(eventNode);
            if (nodeInfo == null)
            {
                return nextEvents;
            }

            List<NodeTree.LinkBase> links = GetConnectedLinks(nodeInfo, 1);
            for (int i = 0; i < links.Count; i++)
            {
                EventTreeTransition transition = links[i] as EventTreeTransition;
                if (transition != null && !transition.Validate())
                {
                    continue;
                }

                NodeTree.NodeInfo targetInfo = GetNodeInfo(links[i].NodeEndID);
                EventBase nextEvent = targetInfo != null ? targetInfo.Node as EventBase : null;
                if (nextEvent != null && !nextEvents.Contains(nextEvent))
                {
                    nextEvents.Add(nextEvent);
                }
            }

            return nextEvents;
        }


        private void FinishEventTree(bool completed)
        {
            _finished = true;

            if (_starting && _runner != null)
            {
                _runner.HostCoroutine(CRaiseCompletedNextFrame(completed));
                return;
            }

            RaiseCompleted(completed);
        }

        private IEnumerator CRaiseCompletedNextFrame(bool completed)
        {
            yield return null;
            RaiseCompleted(completed);
        }

        private void RaiseCompleted(bool completed)
        {
            OnEventTreeCompleted?.Invoke(this, completed);

            Debug.Log($"Event tree {name} ended.");
        }



        /// <summary>
        /// Instantiate copies only the tree, and its node and link references still point at the
        /// template. Each is replaced here with its own copy, so a run never changes the template.
        /// </summary>
        public static EventTreeSO DeepCloneInstance(EventTreeSO template)
        {
            EventTreeSO instance = Instantiate(template);

            for (int i = 0; i < instance._nodeInfos.Count; i++)
            {
                instance._nodeInfos[i].Node = Instantiate(template._nodeInfos[i].Node);
                instance._nodeInfos[i].Node.DeepClone();
            }

            for (int i = 0; i < instance._links.Count; i++)
            {
                instance._links[i] = Instantiate(template._links[i]);

                EventTreeTransition transition = instance._links[i] as EventTreeTransition;
                if (transition != null)
                {
                    transition.DeepClone(instance);
                }
                else
                {
                    instance._links[i].ParentTree = instance;
                }
            }

            return instance;
        }



        /// <summary>
        /// Any EventBase type can be a node; any other type is logged and returns null.
        /// </summary>
        protected override NodeTree.NodeBase CreateNodeInstance<T>()
        {
            if (typeof(EventBase).IsAssignableFrom(typeof(T)))
            {
                return ScriptableObjectNestable.CreateNestedInstance<T>(this, typeof(T).Name);
            }

            Debug.LogError($"Invalid type input for node creation.");
            return null;
        }

        protected override NodeTree.LinkBase CreateLinkInstance()
        {
            return ScriptableObjectNestable.CreateNestedInstance<EventTreeTransition>(this, "Transition");
        }
    }

}
