/*
 * Drives the map view. On enable it centres on the player, spawns indicators for unlocked save
 * points, player graves and saved custom marks under the content transform, and refreshes area
 * discovery and predefined markers. On disable it unsubscribes input and destroys those
 * indicators. In Direct mode, Update scrolls by the move axis and pulls the view toward the first
 * element within the magnet radius; marker input then adds or removes custom marks. In
 * TargetSavePoint mode, Update only eases the view toward a position set by InjectSavePoint. A
 * world position becomes a content position when multiplied by _scaleActual, and the content
 * offset is the negated view centre.
 */
using System.Collections;
using System.Collections.Generic;
using MoonscarsUI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace MoonscarsUI
{
    public class MapController : UIView
    {
        public enum EControlType
        {
            Direct          = 0,
            TargetSavePoint = 1
        }

        [SerializeField]
        private EControlType _controlType;
        
        [SerializeField]
        private float _scale = 24.033f;
        [SerializeField]
        private RectTransform _contentTransform;
        [SerializeField]
        private RectTransform _playerIndicator;
        [SerializeField]
        private float _scrollSpeed = 2f;

        /// <summary>
        /// Radius in content units within which an element attracts the crosshair; each element
        /// receives it in Init.
        /// </summary>
        [SerializeField]
        private float _scrollMagnetRadius = 32f;
        /// <summary>
        /// Exponent applied to proximity (0..1) before lerping toward an element; with 3, a
        /// proximity of 0.5 pulls only 0.125 of the way.
        /// </summary>
        [SerializeField]
        private float _scrollMagnetPower = 3.0f;

        [SerializeField]
        private MapSaveIndicator _saveIndicatorPrefab;
        [SerializeField]
        private MapCustomMark _customMarkPrefab;
        [SerializeField]
        private MapGraveIndicator _graveIndicatorPrefab;
        [SerializeField]
        private Image _crosshairImage;
        [SerializeField]
        private Sprite _crosshairSpriteNormal;
        [SerializeField]
        private Sprite _crosshairSpriteMagnetized;

        /// <summary>
        /// Holds every spawned element, for the magnet search and for destruction on disable; the
        /// three typed lists below hold the same objects grouped by kind.
        /// </summary>
        private List<MapElement> _mapElements = new List<MapElement>();
        private List<MapSaveIndicator> _saveIndicators = new List<MapSaveIndicator>();
        private List<MapCustomMark> _customIndicators = new List<MapCustomMark>();
        private List<MapGraveIndicator> _graveIndicators = new List<MapGraveIndicator>();

        [SerializeField]
        private TMPro.TextMeshProUGUI _markersText;
        [SerializeField]
        private DisasterRecoveryButton _disasterRecoveryButton;

        [Header("Areas")]
        [SerializeField]
        private MapArea[] _mapAreas;

        [SerializeField]
        private MapPredefinedMarker[] _predefinedMarkers;

        private float _scaleActual;

        private Transform _playerTransform;

        /// <summary>
        /// The raw position comes only from input or an injected target; the actual position is
        /// what gets applied to the content after the magnet pull or easing.
        /// </summary>
        private Vector2 _scrollPositionRaw;
        private Vector2 _scrollPositionActual;

        /// <summary>
        /// Element currently under the magnet; marker input uses it to choose between removing a
        /// mark and placing a new one.
        /// </summary>
        private MapElement _mapElementHovering;

        private Vector2 _moveInput;

        /// <summary>
        /// Set after marker input and cleared 0.2 s later by delayEnd, which blocks repeated mark
        /// toggles.
        /// </summary>
        private bool _delay;
        /// <summary>
        /// While true the content is scaled 2x, so raw scroll positions are double the unzoomed
        /// content coordinates.
        /// </summary>
        private bool _zoomedIn;

        private const string k_markersTextFormat = "UI/CharacterScreen/Map/PlayerMarkers";

        /// <summary>
        /// Sets the raw scroll target and the content position from the save point, 2.4 world units
        /// higher; in TargetSavePoint mode Update then eases _scrollPositionActual toward this raw
        /// value each frame.
        /// </summary>
        public void InjectSavePoint(SavePointsDatabaseSO.SavePointInfo savePointInfo)
        {
            _contentTransform.localPosition = _scrollPositionRaw =
                (-(savePointInfo.Position + new Vector2(0f, 2.4f)) * _scaleActual);
        }

        private void UpdateMarkersText()
        {
            // Skips the localisation work while the counter label is hidden.
            if (_markersText.gameObject.activeSelf == false)
            {
                return;
            }

            // The localized format string receives the current custom-mark count as argument 0 and
            // the cap as argument 1.
            _markersText.text = string.Format(k_markersTextFormat.ToLocalized(), _customIndicators.Count, Constants.UI.MaxMapCustomMarks);
            _markersText.SetLocalizedFont();
        }

        private void UpdateMapAreas()
        {
            SaveSystem.WorldData worldData = SaveSystem.SavesHandler.ActiveSave.WorldData;
            for (int index = 0; index < _mapAreas.Length; index++)
            {
                MapArea mapArea = _mapAreas[index];   
                // Each area's discovery is read from the active save by its serialized index.
                mapArea.SetDiscovered(worldData.GetIsMapAreaDiscovered(mapArea.Index));
            }

            // Connections are updated in a separate pass after all areas have their discovery set;
            // doing it in the first loop would read stale flags for areas later in the array.
            for (int i = 0; i < _mapAreas.Length; i++) _mapAreas[i].UpdateConnections();
        }

        private void UpdateRootPredefinedMarkers()
        {
            for (int i = 0; i < _predefinedMarkers.Length; i++)
            {
                _predefinedMarkers[i].Init();
            }
        }

        private void OnMoveInputChanged(Vector2 axis)
        {
            _moveInput = axis;
        }

        private void OnMarkerInput()
        {
            // Ignored during the 0.2 s cooldown and outside Direct mode.
            if (_delay) return;
            if (_controlType != EControlType.Direct) return;

            // If nothing is hovered, a new mark is placed at the view centre while under the cap.
            // If a custom mark is hovered, it is removed. If a save point or grave is hovered,
            // nothing happens except the cooldown.
            if (_mapElementHovering == null)
            {
                if (_customIndicators.Count < Constants.UI.MaxMapCustomMarks)
                {
                    // If zoomed in we need to compensate as this distance will have doubled
                    Vector2 posWorldSpace = -(_scrollPositionActual * (_zoomedIn ? 0.5f : 1f)) / _scaleActual;
                    // For example, unzoomed with _scrollPositionActual (-41.61, 0) and
                    // _scaleActual about 4.161, the world position is (10, 0). The save is updated
                    // first, and the record it returns is kept on the marker so it can be removed
                    // later.
                    SaveSystem.WorldData.MapCustomMark markInfo = SaveSystem.SavesHandler.ActiveSave.WorldData.AddMapCustomMark(posWorldSpace);
                    MapCustomMark currentMarker = Instantiate(_customMarkPrefab, _contentTransform);
                    // The content-space position is the same view centre without dividing by the
                    // scale, which matches how OnEnable places loaded marks.
                    currentMarker.transform.localPosition = -_scrollPositionActual * (_zoomedIn ? 0.5f : 1f);
                    currentMarker.Init(markInfo, _scrollMagnetRadius);
                    // The mark goes into both lists so the magnet can find it and OnDisable
                    // destroys it.
                    _mapElements.Add(currentMarker);
                    _customIndicators.Add(currentMarker);
                    UpdateMarkersText();
                }
                else
                {
                    // At the cap a system message is shown instead of placing a mark.
                    Singleton<ScreenUIController>.Instance.SystemMessageController.ShowMessageTemplate(SystemMessagesSO.EMessageTemplate.MapPlayerMaxLimit);
                }
            }
            else if (_mapElementHovering is MapCustomMark)
            {
                MapCustomMark hoveredMarker = _mapElementHovering as MapCustomMark;
                // The mark is removed from the save and from both lists before being destroyed, so
                // Update's magnet loop never reaches it.
                SaveSystem.SavesHandler.ActiveSave.WorldData.RemoveMapCustomMark(hoveredMarker.MarkInfo);
                _mapElements.Remove(hoveredMarker);
                _customIndicators.Remove(hoveredMarker);
                Destroy(hoveredMarker.gameObject);
                UpdateMarkersText();

                // Hover state and crosshair are reset at once rather than waiting for the next
                // Update.
                _mapElementHovering = null;
                _crosshairImage.sprite = _crosshairSpriteNormal;
            }

            StartCoroutine(delayEnd());
            _delay = true;
        }

        private void OnZoomInput()
        {
            if (_controlType != EControlType.Direct) return;

            // Doubling or halving the raw scroll keeps the same content point centred; for
            // example, raw (-40, 10) becomes (-80, 20) at 2x scale.
            _zoomedIn = !_zoomedIn;
            _contentTransform.transform.localScale = Vector3.one * (_zoomedIn ? 2f : 1f);
            if (_zoomedIn) _scrollPositionRaw *= 2f;
            else _scrollPositionRaw /= 2f;
        }

        protected override void Awake()
        {
            base.Awake();
            // With the default _scale this is 100 / 24.033, about 4.161.
            _scaleActual = 100f / _scale;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            
            // Cooldown and zoom are reset each time the view opens, so no zoom factor is needed in
            // the centring below.
            _delay = false;
            _zoomedIn = false;
            _contentTransform.transform.localScale = Vector3.one;

            // These subscriptions are matched by the removals in OnDisable.
            Singleton<PlayerInputNewUI>.Instance.OnMoveMapChanged += OnMoveInputChanged;
            Singleton<PlayerInputNewUI>.Instance.OnSubCategoryRightPressed += OnMarkerInput;
            Singleton<PlayerInputNewUI>.Instance.OnSubCategoryLeftPressed += OnZoomInput;

            // Center on the player
            _playerTransform = Singleton<SceneController>.Instance.Player.transform;
            // The content offset is the negated scaled player position, which centres the player,
            // and the indicator sits at the positive scaled position.
            _scrollPositionActual = _scrollPositionRaw = -_playerTransform.position * _scaleActual;
            _contentTransform.localPosition = -_playerTransform.position * _scaleActual;
            _playerIndicator.localPosition = _playerTransform.position * _scaleActual;

            SaveSystem.SaveData activeSave = SaveSystem.SavesHandler.ActiveSave;

            // Save points
            foreach (SavePointsDatabaseSO.SavePointInfo info in AssetDatabaseSO.Instance.SavePointsDatabase.AllSavePoints)
            {
                // Only save points unlocked in the active save get an indicator.
                if (activeSave.WorldData.GetIsSavePointUnlocked(info.GUID) == false) continue;
                MapSaveIndicator saveIndicator = Instantiate(_saveIndicatorPrefab, _contentTransform);
                saveIndicator.transform.localPosition = info.Position * _scaleActual;
                saveIndicator.Init(info, _scrollMagnetRadius);
                _mapElements.Add(saveIndicator);
                _saveIndicators.Add(saveIndicator);
            }
            
            // Grave indicators
            List<SaveSystem.WorldData.PlayerGraveData> playerGraves = activeSave.WorldData.PlayerGraves;
            // Each stored grave gets an indicator at its world position times _scaleActual.
            for (int indicatorIndex = 0; indicatorIndex < playerGraves.Count; indicatorIndex++)
            {
                SaveSystem.WorldData.PlayerGraveData graveData = playerGraves[indicatorIndex];
                MapGraveIndicator graveIndicator = Instantiate(_graveIndicatorPrefab, _contentTransform);
                graveIndicator.transform.localPosition = graveData.Position * _scaleActual;
                graveIndicator.Init(graveData, _scrollMagnetRadius);
                _mapElements.Add(graveIndicator);
                _graveIndicators.Add(graveIndicator);
            }

            // Custom markers
            List<SaveSystem.WorldData.MapCustomMark> placedMarkers = activeSave.WorldData.MapCustomMarks;
            for (int markerIndex = 0; markerIndex < placedMarkers.Count; markerIndex++)
            {
                SaveSystem.WorldData.MapCustomMark markInfo = placedMarkers[markerIndex];
                MapCustomMark currentMarker = Instantiate(_customMarkPrefab, _contentTransform);
                // Marks are stored in world space and converted back to content units here, the
                // reverse of the division in OnMarkerInput.
                currentMarker.transform.localPosition = markInfo.PositionWorldSpace * _scaleActual;
                currentMarker.Init(markInfo, _scrollMagnetRadius);
                _mapElements.Add(currentMarker);
                _customIndicators.Add(currentMarker);
            }
            
            // The counter is refreshed after loaded marks are counted; then areas and then the
            // root predefined markers are validated against the save.
            UpdateMarkersText();
            UpdateMapAreas();
            UpdateRootPredefinedMarkers();

            // The recovery button appears only in Direct mode, outside spell-learning mode, and
            // when the button's own check passes.
            _disasterRecoveryButton.gameObject.SetActive(_controlType == EControlType.Direct &&
                                                         Singleton<ScreenUIController>.Instance.CharacterScreenIsInSpellLearningMode == false &&
                                                         _disasterRecoveryButton.ValidateIsPossible());
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            Singleton<PlayerInputNewUI>.Instance.OnMoveMapChanged -= OnMoveInputChanged;
            Singleton<PlayerInputNewUI>.Instance.OnSubCategoryRightPressed -= OnMarkerInput;
            Singleton<PlayerInputNewUI>.Instance.OnSubCategoryLeftPressed -= OnZoomInput;

            // Clean.
            for (int i = 0; i < _mapElements.Count; i++) Destroy(_mapElements[i].gameObject);
            // The loop above destroyed the elements; clearing the lists lets the next OnEnable
            // rebuild them from save data without duplicates.
            _mapElements.Clear();
            _saveIndicators.Clear();
            _customIndicators.Clear();
            _graveIndicators.Clear();

            // Clears the stale axis so reopening the map does not scroll until new input arrives.
            _moveInput = Vector2.zero;
            _disasterRecoveryButton.gameObject.SetActive(false);
        }

        private void Update()
        {
            MapElement hoveringElement = null;
            if (_controlType == EControlType.Direct)
            {
                Vector2 dirInput = -_moveInput;
                // Scroll moves opposite to the input, because moving the content left brings what
                // is to the right into view. Unscaled time keeps scrolling working while timeScale
                // is 0.
                _scrollPositionActual = _scrollPositionRaw = _scrollPositionRaw + (dirInput * _scrollSpeed * Time.unscaledDeltaTime);

                // Magnetic effect.
                bool validElementFound = false;
                // The first element in list order with non-zero proximity wins, which is not
                // necessarily the closest one.
                for (int i = 0; i < _mapElements.Count && validElementFound == false; i++)
                {
                    MapElement iterElement = _mapElements[i];
                    // The view centre in content coordinates is -raw, halved when zoomed because
                    // raw is doubled.
                    float proximity = iterElement.GetProximity(_zoomedIn ? -_scrollPositionRaw * 0.5f : -_scrollPositionRaw);
                    if (proximity != 0)
                    {
                        hoveringElement = iterElement;
                        // Lerps toward the offset that centres the element, doubled when zoomed,
                        // with weight proximity^power; for example, proximity 0.8 and power 3
                        // gives 0.512.
                        _scrollPositionActual = Vector2.Lerp(_scrollPositionRaw, -iterElement.transform.localPosition * (_zoomedIn ? 2f : 1f), Mathf.Pow(proximity, _scrollMagnetPower));
                        validElementFound = true;
                    }
                }

                // The crosshair sprite is changed only when the hovered element changes.
                if (hoveringElement != _mapElementHovering)
                {
                    _mapElementHovering = hoveringElement;
                    _crosshairImage.sprite = hoveringElement != null ? _crosshairSpriteMagnetized : _crosshairSpriteNormal;
                }
            }
            else if (_controlType == EControlType.TargetSavePoint)
            {
                // Eases a fixed fraction of the remaining distance per frame; with speed 2 at 60
                // fps that is about 3.3% per frame.
                _scrollPositionActual = Vector2.Lerp(_scrollPositionActual, _scrollPositionRaw, _scrollSpeed * Time.unscaledDeltaTime);
            }

            // Applied every frame in both modes, overriding any position set elsewhere.
            _contentTransform.localPosition = _scrollPositionActual;
        }

        private IEnumerator delayEnd()
        {
            // The wait uses real time, so the cooldown still ends while timeScale is 0.
            yield return new WaitForSecondsRealtime(0.2f);
            _delay = false;
        }
    }
}
