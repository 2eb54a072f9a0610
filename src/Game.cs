/*
 * Runs one play session of a scenario-scripted game as a Unity MonoBehaviour. Screen callbacks go
 * from logos to title to scenario choice; once activity and scenario data have both loaded,
 * StartGame resets health, the timeline, activity states and the clock, then shows the HUD.
 * Scenario scripts are strings of method calls: ProcessAction evaluates their conditions and
 * ProcessMethod carries them out, for instance enabling activities, setting variables, registering
 * listeners fired on "newDay" or "newTime", opening popups and moving time forward. Time moves in
 * slots: Update counts idle seconds, and UpdateDayTime consumes queued slots, with six slots to a
 * day and seven days to a week. Clicking an activity records it, runs its actions, plays its scene
 * and redraws that group's activities.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class Game : MonoBehaviour
{
    /// <summary>
    /// Number of time slots per day. When _dayTime reaches this value, UpdateDayTime wraps it to 0
    /// and advances _day.
    /// </summary>
    public const int MAX_ACTIVITIES_PER_DAY = 6;
    /// <summary>
    /// Seconds of unpaused idle time, with no scene playing, before Update applies the inactivity
    /// penalty. It is also the width of one slot on the HUD timer, which shows _dayTime * 30 +
    /// _inactivityTime; slot 2 with 12.5 idle seconds shows 72.5.
    /// </summary>
    public const int MAX_TIME_INACTIVITY = 30;

    /// <summary>
    /// Used only for the HUD health display in InitHud; StartGame writes the variable value itself.
    /// </summary>
    public const int INITIAL_HEALTH = 10;

    /// <summary>
    /// While true, Update neither advances the idle clock nor refreshes the timer. Awake,
    /// StartGame, ForwardToDay and setGameOver set it; the end of ForwardToDay or the pause
    /// property clears it.
    /// </summary>
    private bool _pause = false;
    public bool pause { get { return _pause; } set { _pause = value; } }

    private Sex _playerSex;
    public Sex playerSex { get { return _playerSex; } set { _playerSex = value; } }

    private ScenesManager _scenesManager;

    /// <summary>
    /// Counts OnScenarioLoaded calls. The second call starts the game.
    /// </summary>
    private int _nbDataLoaded;
    private bool _dataLoaded;

    private int _week;
    private int _day;
    /// <summary>
    /// Slot within the current day, from 0 to MAX_ACTIVITIES_PER_DAY - 1.
    /// </summary>
    private int _dayTime;
    /// <summary>
    /// Number of slots that UpdateDayTime still has to consume. The forwardTime method sets it, and
    /// so does the inactivity penalty, which sets it to 1.
    /// </summary>
    private int _forwardTime;

    /// <summary>
    /// Raw "day,week,text,callback" argument of the running forwardToDay method, kept so that
    /// ForwardToDay can read the callback name when it finishes.
    /// </summary>
    private string _forwardToDay;

    /// <summary>
    /// Days stepped so far in the current ForwardToDay run, used to pad the whole run to at least
    /// four seconds.
    /// </summary>
    private int _nbDaysForwarded;

    /// <summary>
    /// Idle seconds in the current slot. UpdateDayTime resets it to 0 on each slot advance.
    /// </summary>
    private float _inactivityTime;

    public int week { get { return _week; } }
    public int day { get { return _day; } }
    public int dayTime { get { return _dayTime; } }

    public float inactivityTime { get { return _inactivityTime; } }

    /// <summary>
    /// One entry per recorded activity click, stamped with week, day and slot; CheckComparison
    /// counts these entries for nbUses and nbDayUses.
    /// </summary>
    private List<TimeEvent> _timeline;

    /// <summary>
    /// One state per scenario activity, holding availability, priority and the drawn flag. The draw
    /// methods and the enable, disable and setPriority script methods modify these states.
    /// </summary>
    [HideInInspector]
    public List<ActivityState> activitiesState;

    /// <summary>
    /// Listeners registered by addListener, each with an event type and a scenario listener id;
    /// checkListeners runs the ones whose type matches. DelayScenario replaces the list.
    /// </summary>
    private List<ListenerProps> _listeners = new List<ListenerProps>();
    /// <summary>
    /// Callback names added and removed by the addCallback and removeCallback script methods;
    /// DelayScenario recreates the list.
    /// </summary>
    private List<CallbackProps> _callbacks;

    /// <summary>
    /// Scenario variables keyed by name. setVariable, modVariable and StartGame store floats, and
    /// comparisons unbox the values as float. "sante" is the health value.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, object> variables;

    private bool _showDebug;

    /// <summary>
    /// Debug trace of clicks, executed methods and condition results. It is cleared at each new day
    /// and by the Reset log button.
    /// </summary>
    private string _log;
    private string _traceVars;
    private string _traceListeners;

    /// <summary>
    /// Scene feedback for the current click. DoActivity resets it to None, then PerformOperation
    /// sets it to Good or Bad when "sante" changes.
    /// </summary>
    private Feedback _feedback;

    /// <summary>
    /// Pending popup arguments "textId[,callback[,forwardTime]]", consumed by ShowPopup.
    /// </summary>
    private string _popupToShow;
    /// <summary>
    /// Pending message arguments "textId[,bool]", consumed by ShowMessage.
    /// </summary>
    private string _messageToShow;

    /// <summary>
    /// Callback name that UpdateDayTime runs once no slots remain. ShowPopup sets it and
    /// execCallback clears it.
    /// </summary>
    private string _callback;

    /// <summary>
    /// Scene override set by the setScene script method during a click's actions. DoActivity uses
    /// it for that one click, then clears it.
    /// </summary>
    private string _sceneAlternative;

    /// <summary>
    /// For each group, copies of the drawn activities in random order; this is what the HUD wheels
    /// show.
    /// </summary>
    public static Activities shuffledActivities = new Activities();

    public Hud hud;
    public Camera camera;
    public Screens screens;
    public Light light;

    /// <summary>
    /// Makes the stage setup in Update run once.
    /// </summary>
    private bool _stageInitialized;

    private bool _replayGame = false;
    public bool replayGame { get { return _replayGame; } set { _replayGame = value; } }

    public DataPlayer currentPlayer;
    public DataScenario currentScenario;
    /// <summary>
    /// 1-based index of the chosen scenario in the ScenariosManager list.
    /// </summary>
    private int _scenarioIndex = 0;

    public List<DataScenario> playerScenarios;

    private void Awake()
    {
        // Stays disabled until Update finds the overlay camera instance.
        camera.enabled = false;

        // Starts as a boxed int 0; StartGame replaces it with a float before any float unboxing in
        // Update or comparisons.
        variables = new Dictionary<string, object> {
            { "sante", 0 }
        };

        // Keeps the idle clock stopped until a game is running.
        _pause = true;
        _nbDataLoaded = 0;
        _dataLoaded = false;

        _scenesManager = GetComponent<ScenesManager>();

        _showDebug = false;

        GameData.Init();
        GameData.Load();
    }

    #region CallbackReceivers
    public void OnScreenLogosClosed()
    {
        screens.ShowTitle();
    }

    public void OnScreenTitleClosed()
    {
        // Loading the scenario list precedes the profile screen, which OnScenariosLoaded shows.
        GetComponent<ScenariosManager>().Load(Constants.FILENAME_SCENARIOS);
    }

    /// <summary>
    /// Ignores the loaded data and only advances to the profile screen.
    /// </summary>
    private void OnScenariosLoaded(string data)
    {
        screens.ShowProfile();
    }

    public void OnScreenScenarioClosed(int index)
    {
        // index is 1-based: index 1 selects element 0 of ScenariosManager.scenarios.scenarios.
        _scenarioIndex = index;

        ScenarioInfo scenarioInfo = ScenariosManager.scenarios.scenarios[index-1];

        // The player's saved entry with the same id as the chosen scenario; null if the player has
        // none.
        currentScenario = currentPlayer.scenarios.Find(obj => obj.id == scenarioInfo.id);

        GetComponent<ActivitiesManager>().Load(Constants.FILENAME_ACTIVITIES);
        GetComponent<ScenarioManager>().Load(scenarioInfo.filename);
    }

    /// <summary>
    /// Start happens only on the second call, after both activity and scenario data have arrived.
    /// The counter is reset so that a later scenario choice again waits for two loads.
    /// </summary>
    private void OnScenarioLoaded(string data)
    {
        _nbDataLoaded++;

        if (_nbDataLoaded == 2)
        {
            _nbDataLoaded = 0;

            _dataLoaded = true;
            StartGame();
        }
    }
    #endregion

    /// <summary>
    /// The order matters: states must exist before drawing, drawing must come before shuffling
    /// because shuffling copies only drawn activities, and InitHud pushes the shuffled groups.
    /// OnHudHided also calls this to replay with the data already loaded.
    /// </summary>
    public void StartGame()
    {
        // Stored as a float to match the (float) unboxing in Update and PerformOperation.
        variables["sante"] = 10f;

        InitSex();
        InitTimeline();
        InitActivitiesState();
        InitDayTime();
        DrawActivities();
        ShuffleActivities();

        _pause = true;

        InitHud();
    }

    private void InitSex()
    {
        // Compares the scenario's "SEX" setting case-insensitively with "male"; any other value
        // gives Female.
        Setting sexSetting = ScenarioManager.scenario.settings.Find(obj => obj.id == "SEX");
        _playerSex = (sexSetting.value.ToLower() == "male" ? Sex.Male : Sex.Female);
    }

    private void InitTimeline()
    {
        _timeline = new List<TimeEvent>();
    }

    private void InitActivitiesState()
    {
        activitiesState = new List<ActivityState>();

        foreach (ActivityProps props in ScenarioManager.scenario.activities)
        {
            ActivityState state = new ActivityState();

            state.id = props.id;
            state.priority = props.priority;
            // Only the exact string "yes" makes an activity available.
            state.available = props.available == "yes";
            state.drawn = false;

            activitiesState.Add(state);
        }
    }

    private void InitDayTime()
    {
        // Week 0, day 0, slot 0. Comparisons in CheckComparison expose day and week as 1-based
        // numbers.
        _week = 0;
        _day = 0;
        _dayTime = 0;
    }

    private void InitHud()
    {
        hud.setWheels();
        hud.setTuto(_tutoEnabled);
        hud.SetPlayerName(currentPlayer.name);
        hud.SetDayTime(_dayTime);
        hud.SetDay(_day);
        hud.SetWeek(_week);
        hud.SetHealth(INITIAL_HEALTH, false);
        hud.ResetGoals();
        hud.ResetInventory();

        // Only groups SANTE and MEDICAMENT change the HUD; see UpdateHudActivities.
        for (int i = 0; i < shuffledActivities.groups.Count; i++)
        {
            UpdateHudActivities(shuffledActivities.groups[i], false);
        }

        hud.Show();
    }

    #region HudReceivers
    public void OnHudShown()
    {
        _scenesManager.InitAnimBackache();

        // Fires newDay listeners for the first day. This runs before DelayScenario replaces the
        // listener list, so it only sees entries already in _listeners.
        checkListeners("newDay");

        // In tutorial mode, a neutral scene with the player's sex suffix and the next tutorial
        // step replace the scenario start here.
        if (_tutoEnabled)
        {
            string sceneNeutral =
                "Scene_Outside_Neutral" + (_playerSex == Sex.Male ? "_H" : "_F");

            _scenesManager.ShowSceneWithoutFeedback(sceneNeutral);

            hud.ShowNextTuto();
        }
        else
        {
            StartScenario();
        }
    }

    public void OnHudHided(string screenName)
    {
        // Without replay, the caller's screen name picks where to return: scenario choice for
        // SCREEN_SCENARIO, title otherwise. With replay, the game restarts on the current data.
        if(!_replayGame)
        {
            switch (screenName)
            {
                case Constants.SCREEN_SCENARIO:
                    screens.ShowScenario();
                    break;
                default:
                    screens.ShowTitle();
                    break;
            }
        }
        else
        {
            StartGame();
        }
    }
    #endregion

    public void StartScenario()
    {
        StartCoroutine(DelayScenario());
    }

    public System.Collections.IEnumerator DelayScenario()
    {
        // One-second delay before the scenario's init methods run.
        yield return new WaitForSeconds(1f);

        // Fresh lists, so listeners and callbacks from an earlier play do not carry over before
        // the inits register new ones.
        _listeners = new List<ListenerProps>();
        _callbacks = new List<CallbackProps>();

        // Init methods run in scenario order, each through the same parser as click actions.
        foreach (Init init in ScenarioManager.scenario.inits)
        {
            ProcessMethod(init.method);
        }

        yield return 0;
    }

    private void Update()
    {
        // One-time stage setup once the overlay camera instance exists: drop the loading camera,
        // enable this camera, start music and show the logos.
        if (!_stageInitialized && MovieClipOverlayCameraBehaviour.instance != null)
        {
            _stageInitialized = true;

            Destroy(GameObject.Find("Loading Camera"));

            camera.enabled = true;

            SoundManager2.ChangeMusic("eltatec-loop");

            screens.ShowLogos();
        }

        if (Input.GetKeyUp(KeyCode.F2))
        {
            _showDebug = !_showDebug;
        }

        if (!_pause)
        {
            // Idle time accumulates only while no scene is playing.
            if (!_scenesManager.scenePlaying)
            {
                _inactivityTime += Time.deltaTime;
            }

            if (_inactivityTime >= MAX_TIME_INACTIVITY)
            {
                // Penalty: one "sante" point is lost (never below 0), one slot is queued for
                // UpdateDayTime, a backache scene plays and the current objective's inactivity
                // count goes up. _inactivityTime itself is reset later by UpdateDayTime.
                if (!_scenesManager.scenePlaying)
                {
                    if ((float)variables["sante"] > 0)
                    {
                        variables["sante"] = (float)variables["sante"] - 1;
                    }

                    _forwardTime = 1;

                    _scenesManager.ShowBackache(Feedback.Bad, "TEXT_NO_ACTIVITY");
                    // hud.ClosedGoalsNb indexes the objective after the closed ones; with 2 goals
                    // closed, objective index 2 is charged.
                    currentScenario.IncrementCurrentObjectiveInactivityNb(hud.ClosedGoalsNb);
                    currentScenario.currentObjectives[hud.ClosedGoalsNb].DebugContent(true);
                }
                else
                {
                    // While a scene plays, idle time is held at the slot end so the timer does not
                    // run past it.
                    _inactivityTime = MAX_TIME_INACTIVITY;
                }

                hud.PulseTimer();
            }

            // Example: slot 3 with 10 idle seconds gives 3 * 30 + 10 = 100.
            hud.SetTime((_dayTime * MAX_TIME_INACTIVITY) + _inactivityTime);
        }
    }

    private void OnGUI()
    {
        if (_showDebug)
        {
            // The debug texts are rebuilt every frame while the overlay is shown.
            _traceVars = string.Empty;
            foreach (KeyValuePair<string, object> pair in variables)
            {
                _traceVars += pair.Key + " = " + pair.Value + "\n";
            }
            GUI.TextArea(new Rect(70, 60, 380, 140), _traceVars, 380);

            _traceListeners = string.Empty;
            foreach (ListenerProps props in _listeners)
            {
                _traceListeners += props.name + " (" + props.type + ")\n";
            }
            GUI.TextArea(new Rect(70, 210, 380, 40), _traceListeners, 380);

            GUI.TextArea(new Rect(70, 260, 380, 100), _log, 5000);

            if(GUI.Button(new Rect(70,370,100,30), "Reset log"))
            {
                _log = string.Empty;
            }
        }
    }

    /// <summary>
    /// For each group, picks at most one random priority-1 activity plus random priority-0
    /// activities to make three drawn in total, among available ones only. If fewer distinct
    /// priority-0 activities exist than needed, all of them are drawn.
    /// </summary>
    private void DrawActivities()
    {
        // Clears the drawn flags of every state, including states whose activity belongs to no
        // group.
        activitiesState.ForEach(obj => { obj.drawn = false; });

        foreach (Group group in ActivitiesManager.activities.groups)
        {
            List<ActivityState> activitiesValidate = new List<ActivityState>();

            foreach (Activity activity in group.activities)
            {
                // Skips activities that are unavailable or have no state.
                ActivityState activityState = activitiesState.Find(obj => obj.id == activity.id && obj.available == true);
                if (activityState != null)
                {
                    activitiesValidate.Add(activityState);
                }
            }

            // Example: 2 available priority-1 and 5 priority-0 activities draw one priority-1 and
            // two distinct priority-0 activities. Priorities other than 0 and 1 are never drawn.
            int nbActivitiesToDraw = 3;

            List<ActivityState> activitiesFiltered = activitiesValidate.FindAll(state => state.priority == 1);
            if (activitiesFiltered.Count > 0)
            {
                int randHightIndex = UnityEngine.Random.Range(0, activitiesFiltered.Count);

                activitiesState.ForEach(obj => { if (obj.id == activitiesFiltered[randHightIndex].id) obj.drawn = true; });

                nbActivitiesToDraw--;
            }

            activitiesFiltered = activitiesValidate.FindAll(state => state.priority == 0);

            List<int> rands = new List<int>();

            // The loop stops at the candidate count, so the retry loop below always has an unused
            // index left and terminates. With 2 priority-0 candidates and 2 needed, both are
            // drawn.
            for (int i = 0; i < nbActivitiesToDraw && i < activitiesFiltered.Count; i++)
            {
                int index;

                if (rands.Count == 0)
                {
                    index = UnityEngine.Random.Range(0, activitiesFiltered.Count);
                }
                else
                {
                    do
                    {
                        index = UnityEngine.Random.Range(0, activitiesFiltered.Count);
                    } while (rands.Contains(index));
                }

                rands.Add(index);

                activitiesState.ForEach(obj => { if (obj.id == activitiesFiltered[index].id) obj.drawn = true; });
            }
        }
    }

    /// <summary>
    /// Redraws a single group. It clears only that group's drawn flags, so the other groups keep
    /// their draws, then applies the same selection rules as the full draw.
    /// </summary>
    public void DrawActivities(string groupId, string prevActivityId = null)
    {
        Group group = ActivitiesManager.activities.groups.Find(obj => obj.id == groupId);

        List<string> activitiesIdDrawn = new List<string>();

        List<ActivityState> activitiesValidate = new List<ActivityState>();

        foreach (Activity activity in group.activities)
        {

            activitiesState.ForEach(obj => { if (obj.drawn) activitiesIdDrawn.Add(obj.id); });
            // Resets this group activity's drawn flag before the selection.
            activitiesState.ForEach(obj => { if (obj.id == activity.id) obj.drawn = false; });

            ActivityState activityState = activitiesState.Find(obj => obj.id == activity.id && obj.available == true);
            if (activityState != null)
            {
                activitiesValidate.Add(activityState);
            }
        }

        int nbActivitiesToDraw = 3;

        List<ActivityState> activitiesFiltered = activitiesValidate.FindAll(state => state.priority == 1);
        if (activitiesFiltered.Count > 0)
        {
            int randHightIndex = UnityEngine.Random.Range(0, activitiesFiltered.Count);

            activitiesState.ForEach(obj => { if (obj.id == activitiesFiltered[randHightIndex].id) obj.drawn = true; });

            nbActivitiesToDraw--;
        }

        activitiesFiltered = activitiesValidate.FindAll(state => state.priority == 0);

        List<int> rands = new List<int>();

        for (int i = 0; i < nbActivitiesToDraw && i < activitiesFiltered.Count; i++)
        {
            int index;

            if (rands.Count == 0)
            {
                index = UnityEngine.Random.Range(0, activitiesFiltered.Count);
            }
            else
            {
                do
                {
                    index = UnityEngine.Random.Range(0, activitiesFiltered.Count);
                } while (rands.Contains(index));
            }

            rands.Add(index);

            activitiesState.ForEach(obj => { if (obj.id == activitiesFiltered[index].id) obj.drawn = true; });
        }

        // Counts drawn flags over all activity states, not only this group; a total below three
        // prints a console notice.
        int nbActivitiesDrawn = 0;
        activitiesState.ForEach(obj => { if (obj.drawn) nbActivitiesDrawn++; });
        if(nbActivitiesDrawn<3)
        {
            print("pas assez d'activités ! ");
            
        }
    }

    /// <summary>
    /// Rebuilds the shuffled copy for one group. The previous entry is removed and the new one
    /// appended at the end, so callers look groups up by id and not by position.
    /// </summary>
    public void ShuffleActivities(string groupId)
    {
        Group aGroup = ActivitiesManager.activities.groups.Find(obj => obj.id == groupId);

        // Recreates the container if the static field was set to null.
        if (shuffledActivities == null)
        {
            shuffledActivities = new Activities();
            shuffledActivities.groups = new List<Group>();
        }
            
        // Remove with a null result, for a group not yet present, leaves the list unchanged.
        shuffledActivities.groups.Remove(shuffledActivities.groups.Find(obj => obj.id == aGroup.id));

        Group group = new Group();

        group.id = aGroup.id;
        group.name = aGroup.name;

        group.activities = new List<Activity>();

        foreach (Activity activity in aGroup.activities)
        {
            foreach (ActivityState activityState in activitiesState)
            {
                // Copies only drawn activities, in the group's original order, before shuffling.
                if (activityState.id == activity.id && activityState.drawn)
                {
                    Activity sActivity = new Activity();

                    sActivity.id = activity.id;
                    sActivity.name = activity.name;
                    sActivity.scene = activity.scene;
                    sActivity.drawn = activity.drawn;

                    group.activities.Add(sActivity);
                }
            }
        }

        ListUtils.Shuffle(group.activities);

        shuffledActivities.groups.Add(group);
    }

    public void ShuffleActivities()
    {
        // Replaces every group. Groups follow the order in ActivitiesManager, and each group's
        // drawn activities are copied and then shuffled.
        shuffledActivities = new Activities();
        shuffledActivities.groups = new List<Group>();

        foreach (Group aGroup in ActivitiesManager.activities.groups)
        {
            Group group = new Group();

            group.id = aGroup.id;
            group.name = aGroup.name;

            group.activities = new List<Activity>();

            foreach (Activity activity in aGroup.activities)
            {
                foreach (ActivityState activityState in activitiesState)
                {
                    if (activityState.id == activity.id && activityState.drawn)
                    {
                        Activity sActivity = new Activity();

                        sActivity.id = activity.id;
                        sActivity.name = activity.name;
                        sActivity.nrjGiven = activity.nrjGiven;
                        sActivity.nrjUsed = activity.nrjUsed;
                        sActivity.scene = activity.scene;
                        sActivity.drawn = activity.drawn;

                        group.activities.Add(sActivity);
                    }
                }
            }

            ListUtils.Shuffle(group.activities);

            shuffledActivities.groups.Add(group);
        }
    }

    public void UpdateHudActivities(Group group, bool animate)
    {
        // Maps a group id to a HUD wheel. LOISIR, VIE and unknown ids change nothing. animate is
        // false at init and true after a click.
        switch (group.id)
        {
            case "SANTE":
                hud.SetActivity(Hud.GroupActivity.Consultation, group.activities, animate);
                break;
            case "MEDICAMENT":
                hud.SetActivity(Hud.GroupActivity.Treatments, group.activities, animate);
                break;
            case "LOISIR":
                break;
            case "VIE":
                break;
        };
    }

    public void DoActivity(string activityId)
    {
        // Linear search over all groups; only the first activity with this id is handled.
        foreach (Group group in ActivitiesManager.activities.groups)
        {
            foreach (Activity activity in group.activities)
            {
                if (activity.id == activityId)
                {
                    _log += "click \"" + activity.name + "\" (" + activityId + ")\n";

                    ActivityProps activityProps = ScenarioManager.scenario.activities.Find(obj => obj.id == activityId);
                    // Popup activities only run their click actions: nothing is recorded, no scene
                    // plays and no redraw happens.
                    if (activityProps.popup == "yes")
                    {
                        if (activityProps.click.actions != null)
                        {
                            foreach (Action action in activityProps.click.actions)
                            {
                                ProcessAction(action, activityId);
                            }
                        }
                    }
                    else
                    {
                        if (activityProps.click != null)
                        {
                            // Reset before the actions so that only this click's "sante" changes
                            // set the scene feedback.
                            _feedback = Feedback.None;
                            // Recorded before the actions run, so nbUses and nbDayUses conditions
                            // already count this click; the first click of a day gives nbDayUses
                            // 1.
                            RecordActivity(activityId);

                            // traitement des éventuelles actions de l'action
                            if (activityProps.click.actions != null)
                            {
                                foreach (Action action in activityProps.click.actions)
                                {
                                    ProcessAction(action, activityId);
                                }
                            }

                            // Example: after setScene(Foo), a male player gets "Foo_H". Without an
                            // override, the activity's own scene is used and animEffect is true.
                            string scene = (_sceneAlternative == null ? activity.scene : _sceneAlternative);
                            scene += (_playerSex == Sex.Male ? "_H" : "_F");

                            if (_scenesManager.scenes.Exists(obj => obj.name == scene))
                            {
                                bool animEffect = (_sceneAlternative == null);
                                _scenesManager.ShowScene(scene, _feedback, animEffect);
                                // Bad, pain-increase and fatigue-increase feedback add an error to
                                // the objective at index hud.ClosedGoalsNb.
                                if(_feedback == Feedback.Bad || _feedback == Feedback.PainIncrease || _feedback == Feedback.FatigueIncrease)
                                {
                                    currentScenario.IncrementCurrentObjectiveErrorNb(hud.ClosedGoalsNb);
                                    currentScenario.currentObjectives[hud.ClosedGoalsNb].DebugContent(true);
                                }
                            }

                            // Cleared whether or not the scene existed, so an override applies to
                            // one click only.
                            _sceneAlternative = null;

                            string groupId = getGroupIdFromActivityId(activityId);
                            // Redraws and reshuffles just the clicked activity's group, then
                            // animates its wheel.
                            DrawActivities(groupId, activityId);
                            ShuffleActivities(groupId);

                            Group sGroup = shuffledActivities.groups.Find(obj => obj.id == group.id);
                            UpdateHudActivities(sGroup, true);
                        }
                    }
                    // Returning here means later duplicates of the id are ignored; an unknown id
                    // does nothing.
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Consumes one queued slot per run and restarts itself after 0.2 s until none remain; then it
    /// pulses the timer and runs the pending callback. Example: 2 slots queued at slot 5: the first
    /// run wraps to slot 0 of the next day and fires newDay listeners, the second moves to slot 1
    /// and fires newTime listeners, and the third runs _callback.
    /// </summary>
    public System.Collections.IEnumerator UpdateDayTime()
    {
        if (_forwardTime > 0)
        {
            SoundManager2.GOPlaySound("27-partie horloge", false, 0f);
            _forwardTime--;

            bool newDay = false;

            // The idle clock restarts with each new slot.
            _inactivityTime = 0;

            _dayTime++;
            if (_dayTime >= MAX_ACTIVITIES_PER_DAY)
            {
                _dayTime = 0;
                _day++;
                // Days 0 to 6 make one week.
                if (_day > 6)
                {
                    _day = 0;
                    _week++;
                }

                _log = string.Empty;

                newDay = true;
            }

            if (newDay)
            {
                hud.AnimDays(_day);

                    // Shows a full day before the day popup; the line after this branch then sets
                    // the real slot 0.
                    hud.SetDayTime(MAX_ACTIVITIES_PER_DAY);
                hud.SetPopupNewDay(_day);
                yield return new WaitForSeconds(0.2f);

                checkListeners("newDay");
            }
            else
            {
                checkListeners("newTime");
            }
            hud.SetDayTime(_dayTime);

            yield return new WaitForSeconds(0.2f);
            // Continues with a new coroutine instead of looping; this one then ends.
            StartCoroutine(UpdateDayTime());
        }
        else
        {
            hud.PulseTimer();

            if (_callback != null)
            {
          
                execCallback(_callback);
            }
        }
        yield return 0;
    }

    /// <summary>
    /// day and week are 0-based, since the caller subtracts 1. Each run steps one day per second
    /// with the message shown and restarts itself until the target is reached. On arrival it pads
    /// the wait, unpauses, clears the message and runs the stored callback.
    /// </summary>
    private System.Collections.IEnumerator ForwardToDay(int day, int week, string text)
    {
        float timePerDay = 1.0f;

        _pause = true;

        // Steps forward only, day by day, wrapping weeks the same way as UpdateDayTime.
        if (_week != week || _day != day)
        {
            _nbDaysForwarded++;

            SoundManager2.GOPlaySound("30-jours qui passent", false, 0f);

            string textMessage = ScenarioManager.scenario.texts.Find(obj => obj.id == text).data;
            hud.SetMessage(textMessage, true);

            _day++;
            if (_day > 6)
            {
                _day = 0;
                _week++;
            }

            hud.AnimDays(_day);

            yield return new WaitForSeconds(timePerDay);

            StartCoroutine(ForwardToDay(day, week, text));
        }
        else
        {
            if (_nbDaysForwarded < 4)
            {
                // Pads the run to four seconds in total: after 1 forwarded day it waits 3 s, with
                // none it waits 4 s, and from 4 days on it does not wait.
                yield return new WaitForSeconds(4.0f - (_nbDaysForwarded * timePerDay));
            }
            _nbDaysForwarded = 0;

            _pause = false;

            hud.SetMessage(string.Empty, true);

            string[] vars = splitIntoVars(_forwardToDay);
            // vars[3] is the callback name taken from the original "day,week,text,callback"
            // argument string. _forwardToDay is cleared before the callback runs, so that the
            // callback can start another forward.
            _forwardToDay = null;
            execCallback(vars[3]);
        }
    }

    /// <summary>
    /// Stamps the click with the current week, day and slot.
    /// </summary>
    private void RecordActivity(string activityId)
    {
        TimeEvent event_ = new TimeEvent();

        event_.week = week;
        event_.day = day;
        event_.dayTime = dayTime;
        event_.activityId = activityId;

        _timeline.Add(event_);
    }

    /// <summary>
    /// Returns the first group containing the activity, or null.
    /// </summary>
    private string getGroupIdFromActivityId(string activityId)
    {
        foreach (Group group in ActivitiesManager.activities.groups)
        {
            foreach (Activity activity in group.activities)
            {
                if (activityId == activity.id)
                {
                    return group.id;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The condition selects actionsTrue or actionsFalse, split on '|'. An "if" token runs every
    /// child action, and each child evaluates its own condition; other tokens are methods. Example:
    /// "enableActivity(A)|if|forwardTime(1)".
    /// </summary>
    private void ProcessAction(Action action, string activityId = null)
    {
        string[] actions;
        if (CheckAction(action, activityId))
        {
            // Empty tokens, such as those from an empty string, reach ProcessMethod and are
            // ignored there.
            actions = action.actionsTrue.Split('|');
        }
        else
        {
            actions = action.actionsFalse.Split('|');
        }

        foreach (string method in actions)
        {
            if (method == "if")
            {
                foreach (Action childAction in action.actions)
                {
                    ProcessAction(childAction, activityId);
                }
            }
            else
            {
                ProcessMethod(method);
            }
        }
    }

    private void ProcessMethod(string method)
    {
        _log += "exec \"" + method + "\"\n";

        // Splitting on both parentheses puts the name in words[0] and the argument text in
        // words[1]: "setVariable(sante, 5)" gives "setVariable", "sante, 5" and "".
        string[] words = method.Split('(', ')');
        switch (words[0])
        {
            case "enableActivity":
                foreach (ActivityState state in activitiesState)
                {
                    if (state.id == words[1]) state.available = true;
                }
                break;
            case "disableActivity":
                foreach (ActivityState state in activitiesState)
                {
                    if (state.id == words[1]) state.available = false;
                }
                break;
            case "doActivity":
                DoActivity(words[1]);
                break;
            case "playBackache":
                _scenesManager.ShowBackache(Feedback.Bad, "TEXT_CHOIX_INADAPTE");
                break;
            case "setScene":
                _sceneAlternative = words[1];
                break;
            case "setPriority":
                // Argument "activityId,priority"; the priority decides which draw pool the
                // activity joins.
                string[] prio = splitIntoVars(words[1]);
                foreach (ActivityState state in activitiesState)
                {
                    if (state.id == prio[0]) state.priority = int.Parse(prio[1]);
                }
                break;
            case "setVariable":
                string[] vars = splitIntoVars(words[1]);
                // Stored as a float. For "sante" the HUD shows the value truncated, so 7.9
                // displays as 7. Unlike modVariable, there is no 0 to 20 clamp here.
                variables[vars[0]] = float.Parse(vars[1]);
                if (vars[0] == "sante") hud.SetHealth((int)(float)variables["sante"], false);
                break;
            case "modVariable":
                PerformOperation(words[1]);
                break;
            // Argument "type,listenerId". Adding the same pair twice makes it fire twice;
            // removeListener removes the first entry with that name.
            case "addListener":
                vars = splitIntoVars(words[1]);
                ListenerProps props = new ListenerProps();
                props.type = vars[0];
                props.name = vars[1];
                _listeners.Add(props);
                break;
            case "removeListener":
                vars = splitIntoVars(words[1]);
                props = _listeners.Find(obj => obj.name == vars[0]);
                if (props != null) _listeners.Remove(props);
                break;
            case "addCallback":
                vars = splitIntoVars(words[1]);
                CallbackProps p = new CallbackProps();
                p.name = vars[0];
                _callbacks.Add(p);
                break;
            case "removeCallback":
                vars = splitIntoVars(words[1]);
                p = _callbacks.Find(obj => obj.name == vars[0]);
                if (p != null) _callbacks.Remove(p);
                break;
            // setMessage only stores the argument for ShowMessage, while setMessage2 shows the
            // text at once, with an optional bool second argument.
            case "setMessage":
                _messageToShow = words[1];
                break;
            case "setMessage2":
                vars = splitIntoVars(words[1]);
                string textMessage = ScenarioManager.scenario.texts.Find(obj => obj.id == vars[0]).data;
                if (vars.Length == 1)
                {
                    hud.SetMessage(textMessage, false);
                }
                else
                {
                    hud.SetMessage(textMessage, bool.Parse(vars[1]));
                }
                break;
            // setPopup waits for a later ShowPopup; setPopup2 starts it now.
            case "setPopup":
                _popupToShow = words[1];
                break;
            case "setPopup2":
                _popupToShow = words[1];
                StartCoroutine(ShowPopup());
                break;
            case "setPopupYesNo":
                vars = splitIntoVars(words[1]);
                // Argument "textId,a,b"; the two trailing values go to the HUD unchanged.
                string question = ScenarioManager.scenario.texts.Find(obj => obj.id == vars[0]).data;
                hud.SetPopupYesNo(question, vars[1], vars[2]);
                break;
            case "setGameOver":
                hud.SetMessage(string.Empty, true);
                vars = splitIntoVars(words[1]);
                // Pausing stops the idle clock. Literal backslash-n sequences in the outro text
                // become line breaks.
                _pause = true;
                string outro = ScenarioManager.scenario.texts.Find(obj => obj.id == vars[0]).data;
                hud.SetGameOver(outro.Replace("\\n","\n"), vars[1]);
                break;
            // Redraws without reshuffling or refreshing the HUD, unlike mixActivities, which does
            // all three.
            case "drawActivities":
                DrawActivities(words[1]);
                break;
            case "updateWellBeing":
                break;
            case "mixActivities":
                DrawActivities(words[1]);
                ShuffleActivities(words[1]);

                Group group = shuffledActivities.groups.Find(obj => obj.id == words[1]);
                UpdateHudActivities(group, true);
                break;
            case "forwardTime":
                vars = splitIntoVars(words[1]);
                // Replaces the pending slot count instead of adding to it.
                _forwardTime = int.Parse(vars[0]);
                break;
            case "forwardToDay":
                // The full argument is kept so ForwardToDay can find the callback name. The
                // numbers are 1-based: "3,2,TXT,cb" targets day index 2 of week index 1.
                _forwardToDay = words[1];
                vars = splitIntoVars(words[1]);
                StartCoroutine(ForwardToDay(int.Parse(vars[0]) - 1, int.Parse(vars[1]) - 1, vars[2]));
                break;
            case "openGoal":
                vars = splitIntoVars(words[1]);
                string titleGoal = ScenarioManager.scenario.texts.Find(obj => obj.id == vars[0]).data;
                hud.OpenGoal(titleGoal);
                break;
           case "pulseGoal":
                break;
            case "closeGoal":
                vars = splitIntoVars(words[1]);
                // closeGoal takes a goal number and an optional second value, passed as null when
                // absent.
                if(vars.Length == 1)
                {
                    hud.CloseGoal(int.Parse(vars[0]), null);
                }
                else
                {
                    hud.CloseGoal(int.Parse(vars[0]), vars[1]);
                }
                break;
            case "setPopupActivity":
                hud.SetPopupActivity(words[1]);
                break;
            case "setPopupChoice2":
                hud.SetPopupChoice2(words[1]);
                break;
            case "setPopupChoice3":
                hud.SetPopupChoice3(words[1]);
                break;
            case "addItem":
                hud.AddItem(words[1]);
                break;
            case "removeItem":
                hud.RemoveItem(words[1]);
                break;
            default:
                // Empty names, for instance from trailing '|' separators, are skipped silently;
                // unknown names print a notice.
                if (words[0] != string.Empty)
                {
                    print("instruction inconnue : "+words[0]);
                }
                break;
        }
    }

    /// <summary>
    /// Argument "name,inc|dec,amount". The value goes through string concatenation before parsing,
    /// so boxed ints and floats both work. Example: "sante,dec,2" on 1 gives -1, which is clamped
    /// to 0, with Bad feedback.
    /// </summary>
    private void PerformOperation(string operation)
    {
        string[] words = operation.Split(',');
        switch (words[1])
        {
            case "inc":
                float value = float.Parse(string.Empty + variables[words[0]]);
                variables[words[0]] = value + float.Parse(words[2]);
                break;
            case "dec":
                float value2 = float.Parse(string.Empty + variables[words[0]]);
                variables[words[0]] = value2 - float.Parse(words[2]);
                break;
        }

        if (words[0] == "sante")
        {
            // Only "sante" is clamped, to the range 0 to 20, and it is clamped even when the
            // operation name matches neither case.
            if ((float)variables["sante"] > 20)
            {
                variables["sante"] = 20.0f;
            }
            else if ((float)variables["sante"] < 0)
            {
                variables["sante"] = 0.0f;
            }


            // Feedback follows the operation, not the actual change, so an increase already capped
            // at 20 still reports Good.
            if (words[1] == "inc")
            {
                _feedback = Feedback.Good;
            }
            else if (words[1] == "dec")
            {
                _feedback = Feedback.Bad;
            }
        }
    }

    private bool CheckAction(Action action, string activityId)
    {
        bool result = false;

        // Accepted conditions are "true", "tuto" or a comparison with its operator surrounded by
        // spaces; anything else evaluates to false.
        if (action.condition == "true")
        {
            result = true;
        }
        else if (action.condition == "tuto")
        {
            result = _tutoEnabled;
        }
        else if (action.condition.Contains(" equ "))
        {
            result = CheckComparison(action, activityId);
        }
        else if (action.condition.Contains(" sup "))
        {
            result = CheckComparison(action, activityId);
        }
        else if (action.condition.Contains(" inf "))
        {
            result = CheckComparison(action, activityId);
        }
        else if (action.condition.Contains(" dif "))
        {
            result = CheckComparison(action, activityId);
        }

        _log += "check \"" + action.condition + "\" > " + result + "\n";

        return result;
    }

    private bool CheckComparison(Action action, string activityId)
    {
        object first;
        float second;

        // Split on single spaces, so the form must be exactly "left op number", for example
        // "nbDayUses sup 1".
        string[] words = action.condition.Split(' ');

        switch (words[0])
        {
            case "day":
                // day and week are compared 1-based: the first day is 1.
                first = (float)(day + 1);
                break;
            case "nbUses":
                // activityId is null for listener and callback actions, so those uses count 0.
                List<TimeEvent> events = _timeline.FindAll(obj => obj.activityId == activityId);
                first = (float)events.Count;
                break;
            case "nbDayUses":
                List<TimeEvent> events2 = _timeline.FindAll(obj => obj.activityId == activityId && obj.week == _week && obj.day == _day);
                first = (float)events2.Count;
                break;
            case "week":
                first = (float)(week + 1);
                break;
            default:
                // Any other name is read from variables and must hold a float to unbox.
                first = variables[words[0]];
                break;
        }

        second = float.Parse(words[2]);

        switch (words[1])
        {
            case "equ":
                return ((float)first == second);
            case "sup":
                return ((float)first > second);
            case "inf":
                return ((float)first < second);
            case "dif":
                return ((float)first != second);
        }

        // An unknown operator yields false.
        return false;
    }

    private void checkListeners(string type)
    {
        // FindAll takes a snapshot, so listener actions can add or remove listeners without
        // disturbing this loop. Names with no scenario listener are skipped.
        List<ListenerProps> props = _listeners.FindAll(obj => obj.type == type);
        foreach (ListenerProps prop in props)
        {
            Listener listener = ScenarioManager.scenario.listeners.Find(obj => obj.id == prop.name);
            if (listener != null)
            {
                foreach (Action action in listener.actions)
                {
                    ProcessAction(action);
                }
            }
        }
    }

    public void execCallback(string name)
    {
        // A null name is ignored, which makes "no callback" a no-op.
        if (name == null) return;

        Callback callback = ScenarioManager.scenario.callbacks.Find(obj => obj.id == name);
        
        // Cleared before the actions run, so an action such as setPopup2 can queue a new callback
        // without it being wiped afterwards.
        _callback = null;

        foreach (Action action in callback.actions)
        {
            ProcessAction(action);
        }
    }

    public static string[] splitIntoVars(string word)
    {
        // Strips all spaces before splitting, so "a, b" gives ["a","b"] and ids cannot contain
        // spaces; an empty string gives one empty element.
        return word.Replace(" ", string.Empty).Split(',');
    }

    /// <summary>
    /// Accepts 1 to 3 arguments. One means no callback; two mean a callback with forwardTime true;
    /// three take a callback, where the literal "null" means none, and a bool. Example:
    /// "TXT,cb,false". The callback is also kept in _callback for UpdateDayTime. With more
    /// arguments nothing is shown, but the pending popup is still cleared.
    /// </summary>
    public System.Collections.IEnumerator ShowPopup()
    {
        if (_popupToShow == null) yield break;

        string[] vars = splitIntoVars(_popupToShow);
        Debug.Log(">>>> ShowPopup, vars[0]:"+vars[0]+ " ____________________________________________________________________________");
         
        Debug.Log("data: "+ ScenarioManager.scenario.texts.Find(obj => obj.id == vars[0]).data);

        string textPopupMessage = ScenarioManager.scenario.texts.Find(obj => obj.id == vars[0]).data;
        if(vars.Length == 1)
        {
            hud.SetPopupMessage(textPopupMessage, null, true);
        }
        else if (vars.Length == 2)
        {
            hud.SetPopupMessage(textPopupMessage, vars[1], true);
            _callback = vars[1];
        }
        else if (vars.Length == 3)
        {
            string callback = (vars[1] == "null" ? null : vars[1]);
            bool forwardTime = bool.Parse(vars[2]);
            hud.SetPopupMessage(textPopupMessage, callback, forwardTime);
            _callback = callback;
        }

        _popupToShow = null;

        yield return 0;
    }

    /// <summary>
    /// After the text is shown, UpdateDayTime starts, so showing a queued message is what consumes
    /// queued slots here.
    /// </summary>
    public System.Collections.IEnumerator ShowMessage()
    {
        if (_messageToShow == null) yield break;

        string[] vars = splitIntoVars(_messageToShow);

        string textMessage = ScenarioManager.scenario.texts.Find(obj => obj.id == vars[0]).data;
        if (vars.Length == 1)
        {
            hud.SetMessage(textMessage, false);
        }
        else
        {
            hud.SetMessage(textMessage, bool.Parse(vars[1]));
        }

        _messageToShow = null;

        StartCoroutine(UpdateDayTime());

        yield return 0;
    }

    public bool IsPopupToShow()
    {
        return _popupToShow != null;
    }

    public bool IsMessageToShow()
    {
        return _messageToShow != null;
    }

    /// <summary>
    /// Read by InitHud, OnHudShown and the "tuto" condition in CheckAction.
    /// </summary>
    private bool _tutoEnabled;
    public bool tutoEnabled { get { return _tutoEnabled; } set { _tutoEnabled = value; } }
}
