/*
 * Downloads a text list of timed game events, stores it in PlayerPrefs under GameEvents, and
 * parses the stored text into the commands list that the query methods filter. Once
 * AppManager.Instance exists, DownloadGameEvents runs on request and on each resume, and every
 * outcome (success, failure or offline) ends in UpdateEvents rebuilding commands from the stored
 * text, so the last good download stays in use. Before new text is stored, old and new text are
 * both parsed to report newly seen gifts. The GetValid methods keep only commands of one type
 * whose UTC date range holds now.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

public class TimedEventManager : MonoBehaviour
{
    /// <summary>
    /// UpdateEvents picks the parser by this value, and the private overload always passes TXT.
    /// </summary>
    public enum DataType
    {
        TXT,
        JSON
    }

    /// <summary>
    /// Raised only after a successful download has been stored and parsed, so handlers see the new
    /// commands, and never on failure or offline.
    /// </summary>
    public System.Action EventGameEventsDownloaded;

    /// <summary>
    /// Stores all events
    /// </summary>
    private List<TimedEventCommand> commands;

    public void StartDownloadGameEvents()
    {
        StartCoroutine(DownloadGameEvents());
    }

    /// <summary>
    /// Unity passes false when the app resumes, so each resume fetches the events again and
    /// server-side changes made while paused are picked up.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            StartCoroutine(DownloadGameEvents());
        }
    }

    public IEnumerator DownloadGameEvents()
    {
        // Without an AppManager instance, commands stay untouched, so before any parse they are
        // null and the getters return empty lists and multipliers of 1.
        if (AppManager.Instance != null)
        {
            // Offline, no request is made and the last stored events are reparsed, so the date
            // checks still run against the current time.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                UpdateEvents();
                yield break;
            }

            string gameEventsUrl;
            // A missing BuildInfo or a build number of "0" uses the _dev file, and any other build
            // number is URL-escaped into the name, e.g. build 42 gives UpdateUrl +
            // "/gameEvents_42".
            if (AppManager.Instance.BuildInfo == null)
            {
                gameEventsUrl = AppManager.Instance.UpdateUrl + "/gameEvents_dev";
            }
            else
            {
                if (AppManager.Instance.BuildInfo.BuildNumber == "0")
                {
                    gameEventsUrl = AppManager.Instance.UpdateUrl + "/gameEvents_dev";
                }
                else
                {
                    gameEventsUrl = AppManager.Instance.UpdateUrl + "/gameEvents_" + WWW.EscapeURL(AppManager.Instance.BuildInfo.BuildNumber);
                }
            }

            using (WWW www = new WWW(gameEventsUrl))
            {
                www.threadPriority = ThreadPriority.BelowNormal;
                // Suspends the coroutine until the request completes or fails.
                yield return www;

                // An empty error string means success, and only then is the stored text replaced.
                if (string.IsNullOrEmpty(www.error))
                {
                    // Before changing game events save current game events
                    string oldEvents = PlayerPrefs.GetString("GameEvents");

                    // Compare older events to new ones, check for new GIFTS
                    CompareAndCheckForNewGifts(oldEvents, www.text);

                    // Stored only after the gift comparison, which needs the previous text still
                    // under this key; storing first would make every gift look old and none would
                    // be reported.
                    PlayerPrefs.SetString("GameEvents", www.text);
                    UpdateEvents();

                    if (EventGameEventsDownloaded != null)
                        EventGameEventsDownloaded();
                }
                else
                {
                    // On failure the previous stored events are reparsed and
                    // EventGameEventsDownloaded is not raised.
                    UpdateEvents();
                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// An empty or missing GameEvents key leaves commands as an empty list.
    /// </summary>
    private void UpdateEvents()
    {
        UpdateEvents(PlayerPrefs.GetString("GameEvents"), DataType.TXT);
    }

    /// <summary>
    /// Replaces commands with a new list before parsing, so earlier commands are dropped even when
    /// the new text is empty or yields nothing.
    /// </summary>
    public void UpdateEvents(string externalCommand, DataType type)
    {
        commands = new List<TimedEventCommand>();
        if (!string.IsNullOrEmpty(externalCommand))
        {
            try
            {
                switch (type)
                {
                    case DataType.JSON:
                        ParseJson(externalCommand);
                        break;
                    case DataType.TXT:
                        ParseTxt(externalCommand);
                        break;
                }
            }
            catch (Exception e)
            {
                // Commands added before the exception stay in the list.
                Debug.Log(e.Message);
            }
        }
    }

    /// <summary>
    /// Both dates must be round-trip ("o") strings in the invariant culture; they are read as UTC.
    /// </summary>
    private bool TryParseDateRange(string initialDate, string finalDate, out DateTime resultInitial, out DateTime resultFinal)
    {
        string format = "o";
        CultureInfo provider = CultureInfo.InvariantCulture;

        // The single & evaluates both parses even when the first fails, so both out parameters are
        // assigned as C# requires, and the result is true only if both succeed.
        return (DateTime.TryParseExact(initialDate, format, provider, DateTimeStyles.AdjustToUniversal, out resultInitial) &
                DateTime.TryParseExact(finalDate, format, provider, DateTimeStyles.AdjustToUniversal, out resultFinal));        
    }

    /// <summary>
    /// Both ends are inclusive and compared with UtcNow, matching the UTC-adjusted parse, so an end
    /// date earlier than the start never validates.
    /// </summary>
    public bool IsValid(TimedEventCommand command)
    {
        // Just check valid dates for now
        return (DateTime.UtcNow >= command.StartDate && DateTime.UtcNow <= command.EndDate);
    }

    private void ParseJson(string externalCommand)
    {
    }

    /// <summary>
    /// Fills the shared commands field through the overload that takes a target list.
    /// </summary>
    private void ParseTxt(string externalCommand)
    {
        ParseTxt(externalCommand, ref commands);        
    }

    /// <summary>
    /// Takes the target list by ref so CompareAndCheckForNewGifts can parse into its own lists
    /// without touching commands, and it only ever appends.
    /// </summary>
    private void ParseTxt(string externalCommand, ref List<TimedEventCommand> refCommands)
    {
        using (StringReader reader = new StringReader(externalCommand))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // A bad line is skipped alone, so the lines after it still count.
                try
                {
                    // Line format will be Command Type,Id,Date Ranges...,Arguments
                    string[] lineSplit = line.Split(',');

                    // Every line should have at least two arguments [type, id]
                    if (lineSplit.Length >= 2)
                    {
                        // The first field will always be the Command Type
                        TimedEventCommand.CommandType type = (TimedEventCommand.CommandType)Enum.Parse(typeof(TimedEventCommand.CommandType), lineSplit[0]);

                        // The gift comparison matches old and new events on this id.
                        string id = lineSplit[1];

                        // The Enum.Parse above throws on an unknown or differently cased type
                        // name, e.g. "gift", and the catch below turns that into a skipped line.
                        switch (type)
                        {
                            case TimedEventCommand.CommandType.MESSAGE:
                                // Exactly five fields: type, id, start, end and text. Because
                                // lines split on every comma, a message containing a comma has
                                // more fields and is rejected.
                                if (lineSplit.Length == 5)
                                {
                                    DateTime initialDate, finalDate;
                                    // A date range that fails to parse drops the line silently,
                                    // unlike a wrong field count, which is logged.
                                    if (TryParseDateRange(lineSplit[2], lineSplit[3], out initialDate, out finalDate))
                                    {
                                        // Instantiate a MESSAGE command
                                        refCommands.Add(new TimedMessage(type, id, initialDate, finalDate, lineSplit[4]));
                                    }
                                }
                                else
                                {
                                    Debug.Log("GameEvents: MESSAGE - Wrong number of arguments (" + lineSplit.Length + ")");
                                }
                                break;
                            case TimedEventCommand.CommandType.ITEM_VISIBILITY:
                                // Seven fields: type, id, start, end, item id, store data id and a
                                // flag. bool.Parse accepts only true or false, ignoring case, and
                                // anything else throws and skips the line.
                                if (lineSplit.Length == 7)
                                {
                                    DateTime initialDate, finalDate;
                                    if (TryParseDateRange(lineSplit[2], lineSplit[3], out initialDate, out finalDate))
                                    {
                                        // Instantiate an ITEM_VISIBILITY command
                                        refCommands.Add(new TimedItemVisibility(type, id,
                                            initialDate,
                                            finalDate,
                                            lineSplit[4], lineSplit[5],
                                            bool.Parse(lineSplit[6])));
                                    }
                                }
                                else
                                {
                                    Debug.Log("GameEvents: ITEM_VISIBILITY - Wrong number of arguments (" + lineSplit.Length + ")");
                                }
                                break;
                            case TimedEventCommand.CommandType.GIFT:
                                // Same five-field layout as MESSAGE, with the id of the item to
                                // give in place of the text.
                                if (lineSplit.Length == 5)
                                {
                                    DateTime initialDate, finalDate;
                                    if (TryParseDateRange(lineSplit[2], lineSplit[3], out initialDate, out finalDate))
                                    {
                                        // Instantiate a GIFT command
                                        refCommands.Add(new TimedItemGift(type, id,
                                            initialDate,
                                            finalDate,
                                            lineSplit[4]));
                                    }
                                }
                                else
                                {
                                    Debug.Log("GameEvents: GIFT - Wrong number of arguments! (" + lineSplit.Length + ")");
                                }
                                break;
                            case TimedEventCommand.CommandType.GLOBAL_MULTIPLYER:
                                // Six fields ending in a parameter name and a multiplier, parsed
                                // with the invariant culture so 1.5 reads the same under any
                                // device locale.
                                if (lineSplit.Length == 6)
                                {
                                    DateTime initialDate, finalDate;
                                    if (TryParseDateRange(lineSplit[2], lineSplit[3], out initialDate, out finalDate))
                                    {
                                        // Instantiate a GLOBAL_MULTIPLIER command
                                        refCommands.Add(new TimedGlobalParam(type, id,
                                            initialDate,
                                            finalDate,
                                            lineSplit[4], float.Parse(lineSplit[5], CultureInfo.InvariantCulture)));
                                    }
                                }
                                else
                                {
                                    Debug.Log("GameEvents: GLOBAL_MULTIPLYER - Wrong number of arguments! (" + lineSplit.Length + ")");
                                }
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("GameEvents: skipped line \"" + line + "\": " + e.Message);
                }
            }
        }
    }

    /// <summary>
    /// Appends in list order each command of the given type whose date range holds now. The cast to
    /// T holds because the parser builds the matching subclass for each type, e.g. a GIFT line
    /// always becomes a TimedItemGift.
    /// </summary>
    private void FillValidCommandList<T>(TimedEventCommand.CommandType type, ref List<T> result) where T : TimedEventCommand
    {
        if (commands != null)
        {
            foreach (TimedEventCommand command in commands)
            {
                if (command.Type == type)
                {
                    if (IsValid(command))
                    {
                        result.Add((T)command);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unlike the GetValid methods, ignores dates and returns every parsed message, including
    /// expired and future ones.
    /// </summary>
    public List<TimedMessage> GetAllMessages()
    {
        List<TimedMessage> messages = new List<TimedMessage>();
        if (commands != null)
        {
            foreach (TimedEventCommand command in commands)
            {
                if (command.Type == TimedEventCommand.CommandType.MESSAGE)
                {
                    TimedMessage message = (TimedMessage)command;
                    messages.Add(message);
                }
            }
        }

        return messages;
    }

    public List<TimedMessage> GetValidMessages()
    {
        List<TimedMessage> messages = new List<TimedMessage>();
        FillValidCommandList(TimedEventCommand.CommandType.MESSAGE, ref messages);
        return messages;
    }

    public List<TimedItemGift> GetValidItemGift()
    {
        List<TimedItemGift> gifts = new List<TimedItemGift>();
        FillValidCommandList(TimedEventCommand.CommandType.GIFT, ref gifts);
        return gifts;
    }

    public List<TimedItemVisibility> GetValidItemVisibility()
    {
        List<TimedItemVisibility> visibilities = new List<TimedItemVisibility>();
        FillValidCommandList(TimedEventCommand.CommandType.ITEM_VISIBILITY, ref visibilities);
        return visibilities;
    }

    /// <summary>
    /// Returns the first valid multiplier, in file order, whose parameter upper-cases to XP, e.g.
    /// valid lines for xp 2 and then XP 3 give 2. With no match, 1 leaves a value unchanged.
    /// </summary>
    public float GetValidXpMultiplier()
    {
        List<TimedGlobalParam> globalParams = new List<TimedGlobalParam>();
        FillValidCommandList(TimedEventCommand.CommandType.GLOBAL_MULTIPLYER, ref globalParams);

        foreach (TimedGlobalParam globalParam in globalParams)
        {
            if (globalParam.Param.ToUpper() == "XP")
            {
                return globalParam.Multiplier;
            }
        }

        return 1;
    }

    /// <summary>
    /// Same lookup as for XP, keyed on HC.
    /// </summary>
    public float GetValidHcMultiplier()
    {
        List<TimedGlobalParam> globalParams = new List<TimedGlobalParam>();
        FillValidCommandList(TimedEventCommand.CommandType.GLOBAL_MULTIPLYER, ref globalParams);

        foreach (TimedGlobalParam globalParam in globalParams)
        {
            if (globalParam.Param.ToUpper() == "HC")
            {
                return globalParam.Multiplier;
            }
        }

        return 1;
    }

    /// <summary>
    /// Same lookup as for XP, keyed on SC.
    /// </summary>
    public float GetValidScMultiplier()
    {
        List<TimedGlobalParam> globalParams = new List<TimedGlobalParam>();
        FillValidCommandList(TimedEventCommand.CommandType.GLOBAL_MULTIPLYER, ref globalParams);

        foreach (TimedGlobalParam globalParam in globalParams)
        {
            if (globalParam.Param.ToUpper() == "SC")
            {
                return globalParam.Multiplier;
            }
        }

        return 1;
    }

    /// <summary>
    /// Same lookup as for XP, keyed on SK.
    /// </summary>
    public float GetValidSkillMultiplier()
    {
        List<TimedGlobalParam> globalParams = new List<TimedGlobalParam>();
        FillValidCommandList(TimedEventCommand.CommandType.GLOBAL_MULTIPLYER, ref globalParams);

        foreach (TimedGlobalParam globalParam in globalParams)
        {
            if (globalParam.Param.ToUpper() == "SK")
            {
                return globalParam.Multiplier;
            }
        }

        return 1;
    }

    // PLAYER PREFS for EVENT MESSAGE
    public void MarkMessageAsDisplayed(string id)
    {
        // The message id itself is the PlayerPrefs key, and Save writes it at once rather than at
        // a normal quit.
        PlayerPrefs.SetInt(id, 1);
        PlayerPrefs.Save();
    }

    public bool MessageWasDisplayed(string id)
    {
        // A missing key reads as 0, so a message never marked counts as not displayed.
        return (PlayerPrefs.GetInt(id, 0) == 1);
    }

    /// <summary>
    /// Compares older events to new ones
    /// </summary>
    /// <param name="oldEvents">Old events</param>
    /// <param name="newEvents">New events</param>
    private void CompareAndCheckForNewGifts(string oldEvents, string newEvents)
    {
        // Parsing into local lists leaves commands unchanged, and a bad line in either text is
        // simply absent from its list.
        List<TimedEventCommand> oldEventList = new List<TimedEventCommand>();
        ParseTxt(oldEvents, ref oldEventList);

        List<TimedEventCommand> newEventList = new List<TimedEventCommand>();
        ParseTxt(newEvents, ref newEventList);

        foreach (TimedEventCommand command in newEventList)
        {
            // Only check if event is VALID
            if (command.Type == TimedEventCommand.CommandType.GIFT && IsValid(command))
            {
                // Seach for same object (Based on GiftID) in older events
                List<TimedEventCommand> result = oldEventList.FindAll(
                    delegate(TimedEventCommand com)
                    {
                        // Matched on event id alone, so a gift whose id already appears in the old
                        // text is not reported, even if its item changed.
                        return (com.Id == command.Id);
                    }
                );

                // E.g. old text has gift ids A and B and new text has A and C, all valid: only C
                // is reported.
                if (result.Count == 0)
                {
                    // New gift detected, send FLURRY event
                    TimedItemGift timedGift = command as TimedItemGift;

                    if (timedGift != null)
                    {
                        // The label joins event id and item id with a spaced dash, e.g. gift C
                        // with item 17 gives "C - 17".
                        FlurryManager.Instance.GiftAvailable(timedGift.Id + " - " + timedGift.ItemId);
                    }
                }
            }
        }
    }
}
