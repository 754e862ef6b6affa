/*
 * Sends a bug report as a SOAP issue-add request. Send first checks the description, then writes
 * an XML envelope into a memory stream with fixed account and issue fields. It appends device
 * details, loaded scenes, save game state and the log as additional information. It then posts the
 * bytes and blocks until the reply arrives. WriteString and WriteObjectRefName emit the typed
 * child elements, and Send returns true only when the request finished with no error string.
 */
using System;
using System.Xml;
using System.Text;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Smooth.Pools;
using SmartLocalization;
using Smooth.Dispose;


public static class BugReport
{
    const string URL = "https://bugs.example/api/soap/mantisconnect.php/mc_issue_add";
    const string USERNAME = "ReportAccount";
    const string PASSWORD = "<PASSWORD>";
    const string PROJECT_NAME = "Crest";
    const string CATEGORY = "User-submitted";
    const string REPRODUCIBILITY = "N/A";
    const string SEVERITY = "minor";
    const string PRIORITY = "normal";
    const int SUMMARY_LENGTH = 100;
    const int DESCRIPTION_LENGTH = 65000;

    /// <summary>
    /// A null, empty or oversized description is rejected before any XML is built or any request is
    /// made, with a warning logged and false returned.
    /// </summary>
    public static bool Send(string description)
    {
        if (string.IsNullOrEmpty(description))
        {
            Debug.LogWarning("Did not send bugreport because description was empty");
            return false;
        }

        if (description.Length > DESCRIPTION_LENGTH)
        {
            Debug.LogWarning("Did not send bugreport because description was too large");
            return false;
        }

        var postData = (byte[])null;
        using (var stream = Memory.New<MemoryStream>())
        {
            var settings = new XmlWriterSettings { Encoding = Encoding.UTF8, Indent = true };
            using (var writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartDocument();
                // Prefixed names go through the prefix overloads; a null namespace is the one declared
                // for the prefix on the envelope.
                writer.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteAttributeString("xmlns", "soap", null, "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteAttributeString("xmlns", "soapenc", null, "http://schemas.xmlsoap.org/soap/encoding/");
                writer.WriteAttributeString("xmlns", "tns", null, "http://futureware.biz/mantisconnect");
                writer.WriteAttributeString("xmlns", "types", null, "http://futureware.biz/mantisconnect/encodedTypes");
                writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                writer.WriteStartElement("soap", "Body", null);
                writer.WriteAttributeString("soap", "encodingStyle", null, "http://schemas.xmlsoap.org/soap/encoding/");
                writer.WriteStartElement("tns", "mc_issue_add", null);

                // Credentials come first, then the issue element typed as IssueData, which holds
                // every field written until the closing calls.
                WriteString(writer, "username", USERNAME);
                WriteString(writer, "password", PASSWORD);
                writer.WriteStartElement("issue");
                writer.WriteAttributeString("xsi", "type", null, "tns:IssueData");
                WriteObjectRefName(writer, "project", PROJECT_NAME);
                WriteString(writer, "category", CATEGORY);
                WriteObjectRefName(writer, "reproducibility", REPRODUCIBILITY);
                WriteObjectRefName(writer, "severity", SEVERITY);
                WriteObjectRefName(writer, "priority", PRIORITY);
                // The summary is the description's first 100 characters, or the whole description
                // when it is shorter.
                var summary = description.Substring(0, Mathf.Min(description.Length, SUMMARY_LENGTH));
                WriteString(writer, "summary", summary);
                WriteString(writer, "description", description);

                var platform = string.Empty;
                // Any device type other than the three listed is reported as Unknown.
                switch (SystemInfo.deviceType)
                {
                    case DeviceType.Handheld: platform = "Handheld"; break;
                    case DeviceType.Console: platform = "Console"; break;
                    case DeviceType.Desktop: platform = "Desktop"; break;
                    default: platform = "Unknown"; break;
                }
                WriteString(writer, "platform", platform);

                var os = string.Empty;
                switch (Application.platform)
                {
                    case RuntimePlatform.WindowsEditor: os = "Windows (editor)"; break;
                    case RuntimePlatform.WindowsPlayer: os = "Windows"; break;
                    case RuntimePlatform.OSXEditor: os = "Mac OS X (editor)"; break;
                    case RuntimePlatform.OSXPlayer: os = "Mac OS X"; break;
                    case RuntimePlatform.LinuxPlayer: os = "Linux"; break;
                    case RuntimePlatform.Android: os = "Android"; break;
                    case RuntimePlatform.IPhonePlayer: os = "iOS"; break;
                    // Platforms not listed fall back to the enum value's own name.
                    default: os = Application.platform.ToString(); break;
                }
                WriteString(writer, "os", os);

                writer.WriteStartElement("additional_information");
                writer.WriteAttributeString("xsi", "type", null, "xsd:string");

                // The text values below are concatenated into the single xsd:string element, and
                // each line ends in a newline.
                writer.WriteValue(string.Format("Game version: {0}\n", Config.version));
                writer.WriteValue(string.Format("OS: {0}\n", SystemInfo.operatingSystem));
                writer.WriteValue(string.Format("Processor: {0} ({1}x)\n", SystemInfo.processorType, SystemInfo.processorCount));
                writer.WriteValue(string.Format("Memory: {0} MB\n", SystemInfo.systemMemorySize));
                writer.WriteValue(string.Format("Graphics: {0} ({1} MB)\n", SystemInfo.graphicsDeviceName, SystemInfo.graphicsMemorySize));
                var resolution = Screen.currentResolution;
                writer.WriteValue(string.Format("Resolution: {0}x{1} {2} Hz\n\n", resolution.width, resolution.height, resolution.refreshRate));

                var cultureInfo = LanguageManager.Instance.CurrentlyLoadedCulture;
                writer.WriteValue(string.Format("Language: {0} ({1})\n", cultureInfo.englishName, cultureInfo.languageCode));

                writer.WriteValue("\nScenes:\n");
                var sceneCount = SceneManager.sceneCount;
                for (int i = 0; i < sceneCount; ++i)
                {
                    var scene = SceneManager.GetSceneAt(i);
                    writer.WriteValue(string.Format("- {0} (loaded: {1})\n", scene.name, scene.isLoaded));
                }
                // Save game details are written only when SaveDataContext.Get() yields a value
                // that tests true.
                var data = SaveDataContext.Get();
                if (data)
                {
                    writer.WriteValue(string.Format("\nSave game: {0}\n\n", Path.GetFileName(data.savePath)));

                    // Any exception while reading commandments, statistics or the map is written
                    // into the report text instead of aborting the send. Lines already written
                    // before the failure stay in the report.
                    try
                    {
                        writer.WriteValue("Commandments:\n");
                        var manager = data.cmdManager;
                        foreach (var cmd in manager.commandments)
                        {
                            var foundation = cmd.CurrentFoundation;
                            writer.WriteValue(string.Format("- {0} {1} {2}\n", foundation.condition, foundation.action, foundation.target));
                        }

                        var map = data.map;
                        var stats = Statistics.GetInstance();
                        if (stats)
                        {
                            writer.WriteValue("\nDeaths:\n");
                            var deaths = stats._deaths;
                            var deathNames = Enum.GetNames(typeof(CauseOfDeath));
                            // Names and counts are paired by index, so the order of the deaths
                            // array must match the declaration order of CauseOfDeath.
                            for (int i = 0; i < deaths.Length; ++i)
                            {
                                writer.WriteValue(string.Format("- {0}: {1}\n", deathNames[i], deaths[i]));
                            }
                        }
                        writer.WriteValue(string.Format("\nFollowers: {0}\n", map.followers.Count));
                        writer.WriteValue(string.Format("\nSimple followers: {0}\n", map.simpleFollowers.Count));
                        writer.WriteValue(string.Format("City count: {0}\n", map.cities.Count));
                        using (var disposableBuilder = StringBuilderPool.Instance.BorrowDisposable())
                        {
                            var builder = disposableBuilder.value;
                            foreach (var city in map.cities)
                            {
                                writer.WriteValue(string.Format("City {0}\n", city.cityID));
                                writer.WriteValue(string.Format("\tFollowers: {0}\n", city.followers.Count));
                                writer.WriteValue(string.Format("\tDead followers: {0}\n", city.deadFollowers.Count));
                                writer.WriteValue(string.Format("\tRite participants: {0}\n", city.riteParticipants));
                                writer.WriteValue("\tFollowers:\n");
                                foreach (var follower in city.followers)
                                {
                                    // The one borrowed builder is shared by all followers, so it
                                    // is cleared before each follower and holds only that
                                    // follower's text.
                                    builder.Length = 0;
                                    follower.GetFollowerInfoString(builder, "\t\t");
                                    writer.WriteValue(builder.ToString());
                                    writer.WriteValue("\n");
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        writer.WriteValue(ex.ToString());
                    }
                }
                // The log is appended whether or not a save game was found.
                var log = Log.GetInstance();
                if (log)
                {
                    writer.WriteValue("\nLog:\n");
                    writer.WriteValue(log.GetLogString());
                }

                // These close, innermost first, additional_information, issue, mc_issue_add, Body
                // and Envelope, matching the five elements opened above.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            // This is read only after the writer's using block ends, because disposing the
            // XmlWriter flushes any buffered output into the stream.
            postData = stream.ToArray();
        }

        // Passing post data makes WWW send the bytes as a POST request.
        var www = new WWW(URL, postData);
        // Spinning on isDone makes Send block the calling thread until the request completes or
        // fails.
        while (!www.isDone)
            ;
        // A non-empty error is logged together with the response text, and false is returned.
        var error = www.error;
        if (!string.IsNullOrEmpty(error))
        {
            Debug.LogErrorFormat("{0}\n{1}", error, www.text);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Emits an element with the given name, typed xsd:string through its xsi:type attribute, with
    /// value as its text.
    /// </summary>
    static void WriteString(XmlWriter writer, string name, string value)
    {
        writer.WriteStartElement(name);
        writer.WriteAttributeString("xsi", "type", null, "xsd:string");
        writer.WriteValue(value);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Wraps a name string element inside an element typed tns:ObjectRef, which is how project,
    /// reproducibility, severity and priority are referred to by name.
    /// </summary>
    static void WriteObjectRefName(XmlWriter writer, string name, string value)
    {
        writer.WriteStartElement(name);
        writer.WriteAttributeString("xsi", "type", null, "tns:ObjectRef");
        WriteString(writer, "name", value);
        writer.WriteEndElement();
    }
}
