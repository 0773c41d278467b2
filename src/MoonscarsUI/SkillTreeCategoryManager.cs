/*
 * Runs one skill-tree page. Each time it is enabled, or a spell is bought, it re-initialises every
 * node from the player's gold and learning mode, rebuilds the connecting lines coloured by
 * ownership, and restores the selection. Selecting a node records it and turns the node's position
 * between two corner transforms into a scroll target that Update eases toward. Pressing an
 * available node in learning mode spends gold, adds the spell, then rebuilds. Node events are
 * subscribed in Awake and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using MoonscarsSkillTree;
using MoonscarsUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace MoonscarsUI
{
    public class SkillTreeCategoryManager : UIView
    {
        [SerializeField]
        private ScrollRect _scrollRect;
        /// <summary>
        /// The world positions of these two transforms map to normalized scroll 0 and 1 on each
        /// axis.
        /// </summary>
        [SerializeField]
        private Transform _scrollLB;
        [SerializeField]
        private Transform _scrollRT;
        [SerializeField]
        private CharacterMenuController _characterScreen;

        [SerializeField]
        private List<SkillTreeNode> _nodeList;

        [SerializeField]
        private RectTransform _linesParent;
        [SerializeField]
        private Color _lineColorOwned;
        [SerializeField]
        private Color _lineColorAvailable;
        [SerializeField]
        private Color _lineColorLocked;

        [SerializeField]
        private SkillTreeSO _skillTreeData;

        [SerializeField]
        private AudioUIDictionarySO.ESoundType _spellLearnSound;

        /// <summary>
        /// Line objects created by ReInit; all are destroyed and rebuilt on every ReInit.
        /// </summary>
        private List<GameObject> _lines = new List<GameObject>();
        /// <summary>
        /// Reselected after ReInit so a purchase keeps the cursor on the same node; null until the
        /// first selection.
        /// </summary>
        private SkillTreeNode _lastSelection;
        /// <summary>
        /// Normalized scroll target in 0..1 per axis, set in OnNodeSelected.
        /// </summary>
        private Vector2 _targetScrollPos;
        
        public event Action<SkillTreeNode> OnNodeSelectedEvent;

        public void ReInit()
        {
            // Iterates backwards so RemoveAt never shifts entries not yet visited.
            for (int i = _lines.Count - 1; i >= 0; i--)
            {
                GameObject line = _lines[i];
                _lines.RemoveAt(i);
                Destroy(line);
            }

            // Gold is read once so every node is judged against the same amount; a node is
            // affordable when gold is at least its spell's shop cost.
            int gold = PlayerInventory.GoldCurrent;
            for (int i = 0; i < _nodeList.Count; i++)
            {
                SkillTreeNode currentNode = _nodeList[i];
                currentNode.Init(_skillTreeData, _characterScreen.IsLearningSpellsMode, gold >= currentNode.Spell.ShopCost);
            }

            // Lines are built after all nodes are initialised, because the colours read both the
            // node's and the parent's Availability.
            for (int i = 0; i < _nodeList.Count; i++)
            {
                SkillTreeNode node = _nodeList[i];
                // One line per entry in PrevoiusNodes, drawn from the node to that parent.
                for (int ii = 0; ii < node.PrevoiusNodes.Length; ii++)
                {
                    SkillTreeNode parentNode = node.PrevoiusNodes[ii];
                    GameObject lineObj = new GameObject("Line", typeof(UILineRenderer));
                    _lines.Add(lineObj);
                    lineObj.transform.SetParent(_linesParent);
                    // Zero position and unit scale mean the points, taken from the nodes'
                    // localPosition, are drawn unshifted in _linesParent's space.
                    lineObj.transform.localPosition = Vector3.zero;
                    lineObj.transform.localScale = Vector3.one;
                    
                    lineObj.AddComponent<CanvasRenderer>();
                    UILineRenderer nodeConnectionLine = lineObj.GetComponent<UILineRenderer>();
                    nodeConnectionLine.Points = new Vector2[] { node.transform.localPosition, parentNode.transform.localPosition };
                    nodeConnectionLine.LineThickness = 2f;
                    // An Available node gets the available colour and an Owned node the owned
                    // colour, but only if the parent is a start node or Owned; otherwise, and for
                    // every other state, the line is drawn in the locked colour. For example, an
                    // Owned node with an Available parent draws a locked line.
                    switch (node.Availability)
                    {
                        case SkillTreeSO.ESpellState.Available: 
                            nodeConnectionLine.color = (parentNode.IsStartNode || parentNode.Availability == SkillTreeSO.ESpellState.Owned ? _lineColorAvailable : _lineColorLocked);
                            break;
                        case SkillTreeSO.ESpellState.Owned:
                            nodeConnectionLine.color = (parentNode.IsStartNode || parentNode.Availability == SkillTreeSO.ESpellState.Owned ? _lineColorOwned : _lineColorLocked);
                            break;
                        default: nodeConnectionLine.color = _lineColorLocked;  break;
                    }
                }
            }

            // Clearing the selection first means the Select below is a change of selection even
            // when the same node was selected before.
            EventSystem.current.SetSelectedGameObject(null);

            // Falls back to the first node before any selection, so _nodeList must hold at least
            // one node.
            if (_lastSelection == null)
            {
                _nodeList[0].Select();
            }
            else
            {
                _lastSelection.Select();
            }
        }

        /// <summary>
        /// Unlike ReInit, this ignores _lastSelection and always goes to the first node.
        /// </summary>
        public void SelectDefault()
        {
            EventSystem.current.SetSelectedGameObject(null);
            _nodeList[0].Select();
        }
        
        private void OnNodePressed(SkillTreeNode node)
        {
            // A purchase needs learning mode, an Available node and enough gold; any failed check
            // returns without effect.
            if (!_characterScreen.IsLearningSpellsMode) return;
            if (node.Availability != SkillTreeSO.ESpellState.Available) return;
            
            PlayerItemSpell nodeSpell = node.Spell;

            if (PlayerInventory.GoldCurrent < nodeSpell.ShopCost) return;

            // Gold is removed and one copy of the spell added, then ReInit refreshes node states,
            // affordability and line colours to match.
            PlayerInventory.RemoveGoldCurrentInstance(nodeSpell.ShopCost);
            PlayerInventory.AddItemToInventory(nodeSpell, false, 1);
            UISoundPlayer.PlayUISound(_spellLearnSound);
            Singleton<ScreenUIController>.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.SpellLearned, 
                nodeSpell.Icon, nodeSpell.NameLocalized);
            ReInit();
        }

        private void OnNodeSelected(SkillTreeNode node)
        {
            _lastSelection = node;

            // InverseLerp clamps to 0..1: a node halfway between the corner transforms on x gives
            // 0.5, and one past the second corner gives 1.
            _targetScrollPos.x = Mathf.InverseLerp(_scrollLB.position.x, _scrollRT.position.x, node.transform.position.x);
            _targetScrollPos.y = Mathf.InverseLerp(_scrollLB.position.y, _scrollRT.position.y, node.transform.position.y);

            if (OnNodeSelectedEvent != null)
            {
                OnNodeSelectedEvent.Invoke(node);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            
            for (int i = 0; i < _nodeList.Count; i++)
            {
                // Each node reports selection and press back here; OnDestroy removes the same
                // handlers.
                _nodeList[i].OnSelected += OnNodeSelected;
                _nodeList[i].OnPressed += OnNodePressed;
            }
        }

        private void OnDestroy()
        {
            for (int i = 0; i < _nodeList.Count; i++)
            {
                _nodeList[i].OnSelected -= OnNodeSelected;
                _nodeList[i].OnPressed -= OnNodePressed;
            }
        }
        
        protected override void OnEnable()
        {
            base.OnEnable();
            ReInit();
        }

        private void Update()
        {
            // Speed is twice the remaining distance per second, capped at 1, so motion slows near
            // the target; for example, 0.5 away moves at 1.0/s and 0.1 away at 0.2/s. Unscaled
            // time keeps it moving while timeScale is 0.
            _scrollRect.horizontalNormalizedPosition = Mathf.MoveTowards(_scrollRect.horizontalNormalizedPosition, _targetScrollPos.x, Mathf.Min(Mathf.Abs(_targetScrollPos.x - _scrollRect.horizontalNormalizedPosition) * 2f, 1f) * Time.unscaledDeltaTime);
            _scrollRect.verticalNormalizedPosition = Mathf.MoveTowards(_scrollRect.verticalNormalizedPosition, _targetScrollPos.y, Mathf.Min(Mathf.Abs(_targetScrollPos.y - _scrollRect.verticalNormalizedPosition) * 2f, 1f) * Time.unscaledDeltaTime);
        }
    }
}
