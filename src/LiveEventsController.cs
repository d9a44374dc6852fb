/*
 * Turns the Swrve remote config into a list of timed live events and starts them on request. Awake
 * first clears stored Horde progress if the last played Horde event has ended. It then reads the
 * schedule and the attributes of each listed event that has not ended into _events. Start and
 * every public query read that list, so they need Awake to have run first. playLiveEvent is called
 * from the entrance popup or from the connection-retry coroutine; it counts the play and, for
 * Horde events, stores the session and end time before loading the Game scene. The two static
 * bonus methods read the session event from GameData and return damage multipliers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Clears Horde progress once the stored Horde end time has passed and builds the event list from
/// Swrve in Awake. Start then schedules a reminder for the next event start.
/// </summary>
public class LiveEventsController : MonoBehaviour {

    /// <summary>
    /// Shown by playLiveEvent when there is no connection; its popup receives retryCheckConnection
    /// as the callback.
    /// </summary>
    public CheckInternetConnection checkInternetConnection;

    /// <summary>
    /// Filled only by initializeEventsFromSWRVE during Awake and not changed afterwards. Events
    /// already ended at that moment are left out, so the queries still filter by the current time.
    /// </summary>
    private List<LiveEvent> _events;
    /// <summary>
    /// Holds the event the player tried to start while offline, so the retry coroutine can start
    /// the same event again.
    /// </summary>
    private LiveEvent _retryConnectionLiveEvent;

    static LiveEventsController _instance;
    /// <summary>
    /// Found in the scene on first access and cached; it stays null if no LiveEventsController
    /// exists.
    /// </summary>
    public static LiveEventsController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<LiveEventsController>();
            }

            return _instance;
        }
    }
	// Use this for initialization
	void Awake () {
        // The played count is cleared before the events read it for their free first entry.
        checkHordeLevelProgression();
        initializeEventsFromSWRVE();
	}

    void Start()
    {
        sheduleLocalNotification();
    }

	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Compares now with the end time that playLiveEvent stored for the last Horde event. Once that
    /// time is reached, the played count, the highest completed Horde level and the completed waves
    /// are all reset to zero.
    /// </summary>
    private void checkHordeLevelProgression()
    {
        long hordeEndTimestamp = GameData.Instance.getHordeEndTimestamp();
        if (Utils.getSystemTimestamp() >= hordeEndTimestamp)
        {
            GameData.Instance.resetLiveEventPlayedCount();
            GameData.Instance.setHordeHighestCompletedLevel(0);
            GameData.Instance.setHordeCompletedWaves(0);
        }
    }

    private void sheduleLocalNotification()
    {
        if (GameData.Instance.allowedNotifications == false)
        {
            return;
        }

        long lastShedulingTime = GameData.Instance.getLiveEventNotificationTimestamp();
        // This is an absolute timestamp of the earliest future start, or -1 when there is none,
        // which the > 0 test filters out.
        long upcomingTimeOfNextEvent = getUpcomingTimeOfNextEvent();
        // Skips only when the stored timestamp is still ahead and equals the upcoming start, so
        // the same start is not scheduled twice. Example: now 1000, next start 4600, stored 4600
        // makes no call; stored 0 schedules a notification in 3600 seconds and stores 4600.
        if (upcomingTimeOfNextEvent > 0 && (Utils.getSystemTimestamp() >= lastShedulingTime || upcomingTimeOfNextEvent != lastShedulingTime))
        {
            lastShedulingTime = upcomingTimeOfNextEvent;
            GameData.Instance.setLiveEventNotificationTimestamp(lastShedulingTime);
            PushNotificationsManager.Instance.ScheduleLocalNotification(LocalPushNotificationIds.NOTIFY_LIVE_EVENTS, TimeSpan.FromSeconds(lastShedulingTime - Utils.getSystemTimestamp()), "Outer Pioneer", Localizer.text("LIVE_EVENTS_NOTIFICATION"));
        }
    }

    /// <summary>
    /// Parses "[min,max]=value" entries separated by ';' and returns the value of the first entry
    /// whose inclusive range holds arrayIndex, or defaultValue if none matches. With
    /// capArrayIndexToArraySize, the last entry also matches any index at or above its min.
    /// Example: "[1,10]=1.0;[11,20]=1.5" with index 25 and the cap gives 1.5; index 0 gives
    /// defaultValue.
    /// </summary>
    private float getValueFromArrayDefinedByString(string arrayDefinition, int arrayIndex, float defaultValue = 1f, bool capArrayIndexToArraySize = false)
    {
        string[] definitions = arrayDefinition.Split(';');

        for (int i = 0; i < definitions.Length; i++)
        {
            string definition = definitions[i].Trim();
            string[] dataDefinition = definition.Split('=');

            if (dataDefinition.Length == 2)
            {
                string[] linkedToIndexDefinition = dataDefinition[0].Split(',');
                if (linkedToIndexDefinition.Length == 2)
                {
                    int minIndex = 0;
                    // A bound that fails to parse becomes 0, because TryParse writes 0 on failure.
                    int.TryParse(linkedToIndexDefinition[0].Trim('[').Trim(), out minIndex);
                    int maxIndex = 0;
                    int.TryParse(linkedToIndexDefinition[1].Trim(']').Trim(), out maxIndex);

                    // The cap is tested on the last split element, so a trailing ';' leaves an
                    // empty last element and no range gets the cap.
                    if (arrayIndex >= minIndex && (arrayIndex <= maxIndex || (i == definitions.Length-1 && capArrayIndexToArraySize)))
                    {
                        float returnVal = 1f;
                        // A value that fails to parse returns 0, not the 1f set above, because
                        // TryParse overwrites it.
                        float.TryParse(dataDefinition[1].Trim(), out returnVal);
                        return returnVal;
                    }
                }
            }
        }

        return defaultValue;
    }

    /// <summary>
    /// Both multipliers are chosen by the player's current level, with the cap, so levels beyond
    /// the last range use its value; the default string gives 1.0 for levels 1 to 9999.
    /// </summary>
    private void initializeEventDifficultyFromSWRVE(LiveEvent liveEvent)
    {
        string difficultyDamageMultiplierDefinition = SWRVE.GetResourceAttribute<string>(liveEvent.resourceName, "DifficultyDamageMultiplier", "[1,9999]=1.0");
        liveEvent.difficultyDamageMultiplier = getValueFromArrayDefinedByString(difficultyDamageMultiplierDefinition, GameData.Instance.getPlayerLevel(), 1f, true);

        string difficultyHealthMultiplierDefinition = SWRVE.GetResourceAttribute<string>(liveEvent.resourceName, "DifficultyHealthMultiplier", "[1,9999]=1.0");
        liveEvent.difficultyHealthMultiplier = getValueFromArrayDefinedByString(difficultyHealthMultiplierDefinition, GameData.Instance.getPlayerLevel(), 1f, true);

        liveEvent.xpMultiplierForEnemies = SWRVE.GetResourceAttribute<float>(liveEvent.resourceName, "XpMultiplierForEnemies", 1f);
    }
    /// <summary>
    /// A comma-separated token whose first word is an integer becomes a currency reward: gems if
    /// the token contains GEMS in any case, coins otherwise. Any other token is kept whole as a
    /// skill reward. Example: "500 Coins, 20 gems, FIREBALL" gives 500 coins, 20 gems and skill
    /// FIREBALL. An empty attribute still splits into one empty token, which takes the skill
    /// branch.
    /// </summary>
    private void initializeEventRewardsFromSWRVE(LiveEvent liveEvent)
    {
        string rewardsString = SWRVE.GetResourceAttribute<string>(liveEvent.resourceName, "Rewards", string.Empty);
        string[] rewardsTokenString = rewardsString.Split(',');
        for (int i = 0; i < rewardsTokenString.Length; i++)
        {
            rewardsTokenString[i] = rewardsTokenString[i].Trim();
            int itemCount;
            if (int.TryParse(rewardsTokenString[i].Split(' ')[0], out itemCount))
            {
                // Rewards in terms of items
                GameCurrency currencyType = rewardsTokenString[i].ToUpper().Contains("GEMS") ? GameCurrency.GEMS : GameCurrency.COINS;
                liveEvent.rewards.Add(new LiveEventReward(itemCount, currencyType));
            }
            else
            {
                // Rewards in terms of skills
                liveEvent.rewards.Add(new LiveEventReward(rewardsTokenString[i]));
            }
        }
    }
    private void initializeHordeEventFromSWRVE(LiveEvent liveEvent)
    {
        liveEvent.hordeLevelConfigId = SWRVE.GetResourceAttribute<int>(liveEvent.resourceName, "HordeLevelConfigId", 1);
        liveEvent.hordeSWRVEConfig = SWRVE.GetResourceAttribute<string>(liveEvent.resourceName, "HordeConfig", string.Empty);
        // The config level is 1-based and is stored 0-based; playLiveEvent adds 1 back for the
        // analytics name.
        liveEvent.hordeLevel = SWRVE.GetResourceAttribute<int>(liveEvent.resourceName, "HordeLevel", 1) - 1;
    }
    /// <summary>
    /// Each bonus must be "ID,value" with exactly two parts, otherwise the event's fields are left
    /// as they were. The ID is upper-cased for the dictionary lookup in the static bonus methods,
    /// and a value that fails to parse becomes 0. Example: "laser, 0.25" gives id LASER, and later
    /// a multiplier of 1.25.
    /// </summary>
    private void initializeEventBonusesFromSWRVE(LiveEvent liveEvent)
    {
        string skillDamageBonusString = SWRVE.GetResourceAttribute<string>(liveEvent.resourceName, "SkillDamageBonus", string.Empty);
        string[] skillDamageBonusTokenString = skillDamageBonusString.Split(',');
        if(skillDamageBonusTokenString.Length == 2)
        {
            float skillDamageBonus = 0f;
            float.TryParse(skillDamageBonusTokenString[1].Trim(), out skillDamageBonus);
            liveEvent.skillDamageBonus = skillDamageBonus;
            liveEvent.skillDamageBonusSkillId = skillDamageBonusTokenString[0].Trim().ToUpper();
        }

        string weaponDamageBonusString = SWRVE.GetResourceAttribute<string>(liveEvent.resourceName, "WeaponDamageBonus", string.Empty);
        string[] weaponDamageBonusTokenString = weaponDamageBonusString.Split(',');
        if (weaponDamageBonusTokenString.Length == 2)
        {
            float weaponDamageBonus = 0f;
            float.TryParse(weaponDamageBonusTokenString[1].Trim(), out weaponDamageBonus);
            liveEvent.weaponDamageBonus = weaponDamageBonus;
            liveEvent.weaponDamageBonusWeaponId = weaponDamageBonusTokenString[0].Trim().ToUpper();
        }
    }
    /// <summary>
    /// Matching ignores case, and any unknown name falls back to Sunday.
    /// </summary>
    private DayOfWeek stringToDayOfWeek(string dayString)
    {
        switch (dayString.ToUpper())
        {
            case "SUNDAY": return DayOfWeek.Sunday;
            case "MONDAY": return DayOfWeek.Monday;
            case "TUESDAY": return DayOfWeek.Tuesday;
            case "WEDNESDAY": return DayOfWeek.Wednesday;
            case "THURSDAY": return DayOfWeek.Thursday;
            case "FRIDAY": return DayOfWeek.Friday;
            case "SATURDAY": return DayOfWeek.Saturday;
        }
        return DayOfWeek.Sunday;
    }
    /// <summary>
    /// Gathers resource names from the LiveEventsSchedule attributes Events01, Events02 and onward,
    /// each a comma list, then builds one LiveEvent per name that has not ended.
    /// </summary>
    private void initializeEventsFromSWRVE()
    {
        _events = new List<LiveEvent>();

        long currentTimestamp = Utils.getSystemTimestamp();

        List<string> eventSections = new List<string>();
        int currentConfigIndex = 1;
        while (true)
        {
            // Numbers below 10 get a leading zero: index 3 reads Events03, index 12 reads
            // Events12.
            string eventConfigNum = "Events" + (currentConfigIndex >= 10 ? currentConfigIndex.ToString() : "0" + currentConfigIndex.ToString());
            string[] eventSectionsStr = SWRVE.GetResourceAttribute<string>("LiveEventsSchedule", eventConfigNum, string.Empty).Split(',');
            // Split always returns at least one element, so an empty or missing attribute ends the
            // loop through its empty first element; reading stops at the first empty number.
            if (eventSectionsStr.Length == 0 || eventSectionsStr[0] == string.Empty)
            {
                break;
            }
            for (int i = 0; i < eventSectionsStr.Length; i++)
            {
                eventSections.Add(eventSectionsStr[i]);
            }
            currentConfigIndex++;
        }

        for (int i = 0; i < eventSections.Count; i++)
        {
            string resourceName = eventSections[i].Trim();

            string eventDateDay = SWRVE.GetResourceAttribute<string>(resourceName, "EventDateDay", string.Empty).Trim();
            DateTime currentDay = Utils.getDateTimeFromTimestamp( Utils.getSystemTimestamp() );

            long eventDateStart = dateTimeStringToTimestamp(SWRVE.GetResourceAttribute<string>(resourceName, "EventDateStart", string.Empty));
            long eventDateEnd = dateTimeStringToTimestamp(SWRVE.GetResourceAttribute<string>(resourceName, "EventDateEnd", string.Empty));
            // When neither date parses and a weekday is given, the event spans one whole day from
            // the timestamp floored to a multiple of 86400, but only if that weekday is today or
            // tomorrow. Example: now 90000 with tomorrow's weekday gives start 172800 and end
            // 259199.
            if (eventDateStart < 0 && eventDateEnd < 0 && eventDateDay != string.Empty)
            {
                // If event is defined by a day of the week then use today or the next day
                DayOfWeek eventDay = stringToDayOfWeek(eventDateDay);
                if (currentDay.DayOfWeek == stringToDayOfWeek(eventDateDay) || (((int)currentDay.DayOfWeek+1)%7 == (int)stringToDayOfWeek(eventDateDay)))
                {
                    long newSessionTimeOffset = (currentDay.DayOfWeek == stringToDayOfWeek(eventDateDay)) ? 0 : 86400;
                    eventDateStart = Utils.getSystemTimestamp() / 86400 * 86400 + newSessionTimeOffset;
                    eventDateEnd = eventDateStart + 86400 - 1;
                }
            }

            // Drops ended events, including those whose end is still -1 (an end that did not parse
            // and no matching weekday). A -1 start with a valid end passes and counts as already
            // started.
            if (currentTimestamp >= eventDateEnd)
            {
                continue;
            }

            LiveEvent liveEvent = new LiveEvent();
            liveEvent.resourceName = resourceName;
            liveEvent.endTimestamp = eventDateEnd;
            liveEvent.startTimestamp = eventDateStart;
            // Upper-cased so the "HORDE" checks here and in playLiveEvent do not depend on the
            // case used in the config.
            liveEvent.eventType = SWRVE.GetResourceAttribute<string>(resourceName, "EventType", string.Empty).ToUpper();
            liveEvent.requiredPlayerLevel = SWRVE.GetResourceAttribute<int>(resourceName, "RequiredPlayerLevel", 0);
            // Any case of "true" turns this on; every other value, or a missing one, turns it off.
            liveEvent.firstEntryForFree = SWRVE.GetResourceAttribute<string>(resourceName, "FirstEntryForFree", "false").ToUpper() == "TRUE";

            liveEvent.setEntranceFeeFromString(SWRVE.GetResourceAttribute<string>(resourceName, "EntranceFee", string.Empty));
            initializeEventDifficultyFromSWRVE(liveEvent);
            initializeEventRewardsFromSWRVE(liveEvent);
            initializeEventBonusesFromSWRVE(liveEvent);

            if (liveEvent.eventType == "HORDE")
            {
                initializeHordeEventFromSWRVE(liveEvent);
            }

            _events.Add(liveEvent);
        }
    }
    /// <summary>
    /// Parses "yyyy-MM-dd HH:mm" with the current culture and returns whole seconds since 1970, or
    /// -1 on failure. The parsed time has no kind and is subtracted directly from the UTC origin,
    /// so it is read as UTC. Example: "1970-01-02 00:00" gives 86400.
    /// </summary>
    private long dateTimeStringToTimestamp(string dateTimeString)
    {
        DateTime dateTime;
        if (DateTime.TryParseExact(dateTimeString,
                                  "yyyy-MM-dd HH:mm",
                                   null,
                                   System.Globalization.DateTimeStyles.None,
                                   out dateTime))
        {
            DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return Convert.ToInt64((dateTime - origin).TotalSeconds);
        }
        return -1;
    }

    /// <summary>
    /// With activeEventsOnly, returns events that have started and not ended; otherwise upcoming
    /// events are included too. The result is a new list holding the same LiveEvent objects.
    /// </summary>
    public List<LiveEvent> getEvents(bool activeEventsOnly)
    {
        List<LiveEvent> events = new List<LiveEvent>();

        long currentTime = Utils.getSystemTimestamp();

        for (int i = 0; i < _events.Count; i++)
        {
            if (currentTime >= _events[i].startTimestamp || !activeEventsOnly)
            { 
                if (currentTime < _events[i].endTimestamp)
                events.Add(_events[i]);
            }
        }

        return events;
    }

    /// <summary>
    /// Among events running now, returns the seconds until the soonest end, or -1 if none is
    /// running. Example: A ends in 300s and B in 120s, so the result is 120.
    /// </summary>
    public long getRemainingTimeOfCurrentEvent()
    {
        long timeLeft = long.MaxValue;

        long currentTime = Utils.getSystemTimestamp();

        for (int i = 0; i < _events.Count; i++)
        {
            if (currentTime < _events[i].startTimestamp)
                continue;
            if (currentTime >= _events[i].endTimestamp)
                continue;
            if (timeLeft < _events[i].endTimestamp - currentTime)
                continue;

            timeLeft = _events[i].endTimestamp - currentTime;
        }

        return timeLeft != long.MaxValue ? timeLeft : -1;
    }
    /// <summary>
    /// Returns the absolute start timestamp of the earliest future event, not a duration, or -1 if
    /// there is none.
    /// </summary>
    public long getUpcomingTimeOfNextEvent()
    {
        long timeLeft = long.MaxValue;

        long currentTime = Utils.getSystemTimestamp();

        for (int i = 0; i < _events.Count; i++)
        {
            if (currentTime >= _events[i].startTimestamp)
                continue;
            if (_events[i].startTimestamp >= timeLeft)
                continue;

            timeLeft = _events[i].startTimestamp;
        }

        return timeLeft != long.MaxValue ? timeLeft : -1;
    }

    /// <summary>
    /// Passed to the connection popup as its callback.
    /// </summary>
    void retryCheckConnection()
    {
        StartCoroutine(retryCheckConnectionRoutine());
    }

    IEnumerator retryCheckConnectionRoutine()
    {
        // Waits 0.1 seconds of real time, so timeScale does not affect it, then calls
        // playLiveEvent again, which checks the connection again and may show the popup again.
        yield return new WaitForSecondsRealtime(0.1f);
        playLiveEvent(_retryConnectionLiveEvent);
    }

    /// <summary>
    /// Does nothing while a scene transition runs. When offline and showPopup returns true, it
    /// returns and waits for the retry; if showPopup returns false, it goes on anyway. The played
    /// count is raised and saved for every event type, but only HORDE events set up a session and
    /// load Game.
    /// </summary>
    public void playLiveEvent(LiveEvent liveEvent)
    {
        if (TransitionManager.Instance.isTransitioning())
        {
            return;
        }

        if (!InternetConnectionManager.Instance.isConnected())
        {
            _retryConnectionLiveEvent = liveEvent;
            if (checkInternetConnection.showPopup(retryCheckConnection))
            {
                return;
            }
        }

        GameData.Instance.increaseLiveEventPlayedCount();
        GameData.Instance.savePlayerData();

        if (liveEvent.eventType == "HORDE")
        {
            // The stored end lets checkHordeLevelProgression clear Horde progress on a later
            // launch once this event is over.
            GameData.Instance.setHordeEndTimestamp(liveEvent.endTimestamp);
            GameData.Instance.setHordeSession(liveEvent, 0f);
			TransitionManager.Instance.transitionTo("Game");

            SWRVE.EventBuilder builder = new SWRVE.EventBuilder();
            // Example: hordeLevel 2 is sent as "HORDE LEVEL 3".
            builder.AddParam("name", liveEvent.eventType + " LEVEL " + (liveEvent.hordeLevel + 1));
            SWRVE.SendEvent("horde.start", builder);

            SWRVE.SendUserAttributes(false);
        }
    }

    /// <summary>
    /// Returns a damage multiplier, where 1 means no change, and a bonus only during a live-event
    /// session. The event's skill id is looked up in the player's skills and mapped through its
    /// AssociatedSpecsId to specs; if those specs have the same name as skillId's specs, the bonus
    /// is added. Example: bonus 0.25 with matching specs gives 1.25.
    /// </summary>
    public static float getLiveEventSkillDamageBonus(SkillIds skillId)
    {
        if (GameData.Instance.isLiveEventSession())
        {
            LiveEvent sessionLiveEvent = GameData.Instance.getSessionLiveEvent();
            if (!GameData.Instance.getSkills().SkillsDictionary.ContainsKey(sessionLiveEvent.skillDamageBonusSkillId))
            {
                return 1f;
            }
            string assignedSpecsId = GameData.Instance.getSkills().SkillsDictionary[sessionLiveEvent.skillDamageBonusSkillId].AssociatedSpecsId;
            SkillIds spIdFromAssignedSpecsId = ListConfig<SkillSpecs, SkillIds>.getIdByStringId(assignedSpecsId);

            SkillSpecs sessionSkillSpecs = ListConfig<SkillSpecs, SkillIds>.getSpecs(spIdFromAssignedSpecsId);
            SkillSpecs destSkillSpecs = ListConfig<SkillSpecs, SkillIds>.getSpecs(skillId);

            if(sessionSkillSpecs.name == destSkillSpecs.name)
            {
                return 1f + sessionLiveEvent.skillDamageBonus;
            }
        }
        return 1f;
    }
    /// <summary>
    /// Works like the skill version: the weapon id is looked up in the getSkills dictionary and its
    /// AssociatedSpecsId is mapped to WeaponSpecs, which are compared by name with weaponId's
    /// specs.
    /// </summary>
    public static float getLiveEventWeaponDamageBonus(WeaponIds weaponId)
    {
        if (GameData.Instance.isLiveEventSession())
        {
            LiveEvent sessionLiveEvent = GameData.Instance.getSessionLiveEvent();
            if (!GameData.Instance.getSkills().SkillsDictionary.ContainsKey(sessionLiveEvent.weaponDamageBonusWeaponId))
            {
                return 1f;
            }
            string assignedSpecsId = GameData.Instance.getSkills().SkillsDictionary[sessionLiveEvent.weaponDamageBonusWeaponId].AssociatedSpecsId;
            WeaponIds wpIdFromAssignedSpecsId = ListConfig<WeaponSpecs, WeaponIds>.getIdByStringId(assignedSpecsId);

            WeaponSpecs sessionWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(wpIdFromAssignedSpecsId);
            WeaponSpecs destWeaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(weaponId);

            if (sessionWeaponSpecs.name == destWeaponSpecs.name)
            {
                return 1f + sessionLiveEvent.weaponDamageBonus;
            }
        }
        return 1f;
    }

}
