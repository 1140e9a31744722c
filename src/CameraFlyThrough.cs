/*
 * Plays a camera tour through a list of waypoints while the game is paused, timing everything with
 * real time. Five parallel lists (waypoints, titles, texts, delays, functions) describe the tour;
 * entries at the same index belong to the same waypoint. Start pads the shorter lists to the
 * waypoint count. A timeline's Initialize calls StartFlythrough, which pauses the game and records
 * the camera's position. Update then moves the camera toward each waypoint in turn; on arrival it
 * shows fading text, sends an optional message to Globals._game and waits out the delay.
 * FinishFlythrough toggles the pause again, undoes the temporary changes and marks the script
 * complete.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraFlyThrough : CustomEventScript 
{
    /// <summary>
    /// These five lists must stay index-aligned, since Update reads all of them with the same
    /// index.
    /// </summary>
    public List<GameObject> _waypoints;
    public List<string> _titles;
    public List<string> _waypointText;
    public List<float> _delayTimes;
    public List<string> _functions;

    /// <summary>
    /// Distance per real-time second, because dt in Update comes from realtimeSinceStartup.
    /// </summary>
    public float _cameraSpeed;

    public GameObject _fadetextPrefab;
    public GameObject _titlePrefab;

    public bool _shouldUseInitialPositionAsFinalWaypoint;

    /// <summary>
    /// Added to every waypoint's position to get the camera target.
    /// </summary>
    public Vector3 _perWaypointTransformOffset = Vector3.zero;

    public GameObject _objectToRename;
    public string _newName;

    /// <summary>
    /// Killed when the tour finishes.
    /// </summary>
    public HitPoints _objectToKill;

	private GameObject _spawnedText;
    private GameObject _spawnedTitle;

    private GameObject _home;
    private Camera _mainCamera;
    /// <summary>
    /// -1 means no tour is running and Update does nothing. During a hold it already points one
    /// past the waypoint just reached.
    /// </summary>
    private int _currentWaypoint = -1;
    private float _lastTime;
    /// <summary>
    /// Zero while the camera is travelling; otherwise the real time when the current hold began.
    /// </summary>
    private float _delayStartTime;
    private string _previousName;

    /// <summary>
    /// Static, so each prefab is loaded once and then shared by every instance.
    /// </summary>
    private static GameObject _cameraBackgroundPrefab;
    private static GameObject _thinCameraBackgroundPrefab;

	// Use this for initialization
    void Start()
    {
        _mainCamera = Camera.main;

        if (_cameraBackgroundPrefab == null)
        {
            _cameraBackgroundPrefab = Resources.Load("Tutorials/CameraBackground", typeof(GameObject)) as GameObject;
        }

        if (_thinCameraBackgroundPrefab == null)
        {
            _thinCameraBackgroundPrefab = Resources.Load("Tutorials/ThinCameraBackground", typeof(GameObject)) as GameObject;
        }

        // make sure everything is the same length
        int maxSize = Mathf.Max(_functions.Count, Mathf.Max(_titles.Count, Mathf.Max(_delayTimes.Count, Mathf.Max(_waypoints.Count, _waypointText.Count))));
        // Only logged; entries beyond the waypoint count stay in the longer lists.
        if(maxSize > _waypoints.Count)
        {
            Debug.LogError("For the camera flythrough " + gameObject.name + ", there is an array that has more items than the number of waypoints!");
        }
        if(_waypointText.Count < _waypoints.Count)
        {
            int currentSize = _waypointText.Count;
            // The size is captured first because Count grows inside the loop. For example, with 4
            // waypoints and 1 text, this adds 3 empty strings.
            for (int i = 0; i < _waypoints.Count - currentSize; i++)
            {
                _waypointText.Add("");
            }
        }
        if (_delayTimes.Count < _waypoints.Count)
        {
            int currentSize = _delayTimes.Count;
            for (int i = 0; i < _waypoints.Count - currentSize; i++)
            {
                _delayTimes.Add(0);
            }
        }
        if (_titles.Count < _waypoints.Count)
        {
            int currentSize = _titles.Count;
            for (int i = 0; i < _waypoints.Count - currentSize; i++)
            {
                _titles.Add("");
            }
        }
        if (_functions.Count < _waypoints.Count)
        {
            int currentSize = _functions.Count;
            for (int i = 0; i < _waypoints.Count - currentSize; i++)
            {
                _functions.Add("");
            }
        }
	}

    /// <summary>
    /// The tour is driven by Update rather than ScriptUpdate, which is empty.
    /// </summary>
    public override void Initialize(TimelineScript timeline)
    {
        StartFlythrough();
    }

    public override void ScriptUpdate(TimelineScript timeline)
    {
    }

	// Update is called once per frame
	public void Update () 
    {
        // Runs only while Globals reports the game paused, so the tour halts if something else
        // unpauses it.
        if (_currentWaypoint >= 0 && Globals._isGamePaused)
        {
            if (_delayStartTime > 0)
            {
                // The hold uses the previous index because the cursor was advanced on arrival.
                // Arriving at waypoint 0 sets it to 1, so the wait is _delayTimes[0].
                if (Time.realtimeSinceStartup - _delayStartTime > _delayTimes[_currentWaypoint - 1])
                {
                    // After the last waypoint's hold, the tour ends. The cleanup below still runs
                    // in the same call and removes any leftover text.
                    if (_currentWaypoint >= _waypoints.Count)
                    {
                        FinishFlythrough();
                    }
                    _delayStartTime = 0;
                    if (_spawnedText)
                    {
                        Destroy(_spawnedText);
                    }
                    if (_spawnedTitle)
                    {
                        Destroy(_spawnedTitle);
                    }
                }
            }
            else
            {
                // _lastTime is refreshed on every running frame, so dt is the real time since the
                // previous Update.
                float dt = Time.realtimeSinceStartup - _lastTime;

                GameObject targetGO = _waypoints[_currentWaypoint];
                if(targetGO == null)
                {
                    Debug.LogError("Camera flythrough failed because a waypoint object was not found. Waypoint title: " + _titles[_currentWaypoint] + "Waypoint message: " + _waypointText[_currentWaypoint]);
                    FinishFlythrough();
                    return;
                }

                Vector3 target = _waypoints[_currentWaypoint].transform.position + _perWaypointTransformOffset;
                Vector3 dir = target - _mainCamera.transform.position;
                float dist = dir.magnitude;
                dir /= dist;

                // The camera snaps to the target when this frame's step would reach or pass it. At
                // speed 10 and dt 0.02 the step is 0.2, so a remaining distance of 0.15 snaps.
                if (_cameraSpeed * dt < dist)
                {
                    _mainCamera.transform.position += _cameraSpeed * dir * dt;
                }
                else
                {
                    _mainCamera.transform.position = target;
                    _delayStartTime = Time.realtimeSinceStartup;
                    _spawnedText = Instantiate(_fadetextPrefab) as GameObject;
                    _spawnedText.guiText.text = _waypointText[_currentWaypoint];
                    _spawnedText.GetComponent<FadingText>()._displayTime = _delayTimes[_currentWaypoint];
                    // A background appears only when there is text: the full one if the waypoint
                    // also has a title, the thin one otherwise. It is parented to the text object,
                    // so it goes away with that object.
                    if(_waypointText[_currentWaypoint] != "")
                    {
                        GameObject spawnedTextBackground = null;
                        if (_titles[_currentWaypoint] != "")
                        {
                            spawnedTextBackground = Instantiate(_cameraBackgroundPrefab) as GameObject;
                        }
                        else
                        {
                            spawnedTextBackground = Instantiate(_thinCameraBackgroundPrefab) as GameObject;
                        }
                        spawnedTextBackground.transform.parent = _spawnedText.transform;
                        spawnedTextBackground.transform.position = new Vector3(0, 0, 0);
                        spawnedTextBackground.GetComponent<FadingTexture>()._displayTime = _delayTimes[_currentWaypoint];
                    }
                    if(_titlePrefab)
                    {
                        _spawnedTitle = Instantiate(_titlePrefab) as GameObject;
                        _spawnedTitle.guiText.text = _titles[_currentWaypoint];
                        _spawnedTitle.GetComponent<FadingText>()._displayTime = _delayTimes[_currentWaypoint];
                    }
                    // Sends the waypoint's function when it has one.
                    if(_functions.Count > _currentWaypoint && _functions[_currentWaypoint] != "")
                    {
                        // The string is the name of a method invoked through Unity's SendMessage
                        // on the Globals._game object.
                        Globals._game.SendMessage(_functions[_currentWaypoint]);
                    }
                    // Advancing the index together with setting _delayStartTime starts the hold
                    // before travel to the next waypoint.
                    _currentWaypoint++;
                }
            }
            _lastTime = Time.realtimeSinceStartup;
        }
	}

    public void StartFlythrough()
    {
        // The same toggle is called again in FinishFlythrough, so the two calls must stay paired:
        // a tour started again while it runs keeps the pause it already holds.
        if (_currentWaypoint < 0)
            Globals.TogglePaused(-2, true);
        _currentWaypoint = 0;
        _lastTime = Time.realtimeSinceStartup;

        // A temporary marker at the camera's current position; FinishFlythrough destroys it.
        _home = new GameObject("Home");
        if (_mainCamera == null)
        {
            _mainCamera = Camera.main;
        }
        _home.transform.position = _mainCamera.transform.position;
        // Appends the start position as a final waypoint with no delay, text or function, so the
        // tour returns the camera to where it began. One entry goes into each list to keep them
        // aligned.
        if (_shouldUseInitialPositionAsFinalWaypoint)
        {
            _waypoints.Add(_home);
            _delayTimes.Add(0);
            _waypointText.Add("");
            _titles.Add("");
            _functions.Add("");
        }

        if (_objectToRename)
        {
            // Kept so FinishFlythrough can restore the name.
            _previousName = _objectToRename.gameObject.name;
            _objectToRename.gameObject.name = _newName;
        }
    }
    public void FinishFlythrough()
    {
        Globals.TogglePaused(-2, true);
        _currentWaypoint = -1;
        _scriptComplete = true;
        _scriptUpdatesEnabled = false;

        // Removes the home entry that StartFlythrough appended to each list.
        if (_shouldUseInitialPositionAsFinalWaypoint)
        {
            Destroy(_waypoints[_waypointText.Count - 1]);
            _waypoints.RemoveAt(_waypoints.Count - 1);
            _delayTimes.RemoveAt(_delayTimes.Count - 1);
            _waypointText.RemoveAt(_waypointText.Count - 1);
            _titles.RemoveAt(_titles.Count - 1);
            _functions.RemoveAt(_functions.Count - 1);
        }
        if (_home)
        {
            Destroy(_home);
        }
        if (_objectToRename)
        {
            _objectToRename.gameObject.name = _previousName;
        }
        if (_objectToKill)
        {
            _objectToKill.Kill();
        }
    }

    /// <summary>
    /// Clears all five lists together, which keeps them aligned.
    /// </summary>
    public void ClearWaypoints()
    {
        _waypoints.Clear();
        _delayTimes.Clear();
        _waypointText.Clear();
        _titles.Clear();
        _functions.Clear();
    }

    /// <summary>
    /// Appends to four lists but not _functions. Update checks _functions.Count before reading it,
    /// so a shorter functions list is tolerated.
    /// </summary>
    public void AddWaypoint(GameObject ob, float delay, string title, string text)
    {
        _waypoints.Add(ob);
        _delayTimes.Add(delay);
        _titles.Add(title);
        _waypointText.Add(text);
    }
}
