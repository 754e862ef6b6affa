/*
 * Builds, writes and reads save records kept in a folder under the Unity persistent data path,
 * each made of a header and a body serialized with protobuf-net. CreateData gathers statistics,
 * history events and a small screenshot rendered from a camera placed near the first city. Save
 * writes the header with a Base128 length prefix under field number 1 and then the body with no
 * prefix; Load reads them back in the same order, so LoadHeader can read only the header from the
 * start of a file. Init must run before any Save or Load, because all serialization goes through
 * the shared static model. The path overloads open the file and delegate to the stream overloads.
 */
using System;
using System.IO;
using System.Linq;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;
using Random = UnityEngine.Random;

public static class ChroniclerSaveData
{
    /// <summary>
    /// Null until Init runs; every Save, Load and LoadHeader call uses it.
    /// </summary>
    private static RuntimeTypeModel model;

    public const string SaveFolder = "graveyard";
    public const string Extension = ".grv";
    private const string SearchPattern = "*.grv";

    public static void Init()
    {
        // Types reached from Header or Body are added on demand, but only if they carry
        // ProtoContract; extra types come from SaveData.AddUnityTypes before Header and Body are
        // registered with their attribute-defined members.
        model = TypeModel.Create();
        model.AutoAddMissingTypes = true;
        model.AutoAddProtoContractTypesOnly = true;
        SaveData.AddUnityTypes(model);
        model.Add(typeof(Header), true);
        model.Add(typeof(Body), true);
    }

    /// <summary>
    /// Creates the folder if it is missing and returns the file path without checking that the file
    /// exists, e.g. name "run1" gives persistentDataPath/graveyard/run1.grv.
    /// </summary>
    public static string GetPath(string name)
    {
        var directoryPath = Path.Combine(Application.persistentDataPath, SaveFolder);
        var directory = new DirectoryInfo(directoryPath);
        if (!directory.Exists)
        {
            directory.Create();
        }
        directoryPath = Path.Combine(directoryPath, string.Format("{0}{1}", name, Extension));
        return directoryPath;
    }

    public static FileInfo[] GetAllFiles()
    {
        var directoryPath = Path.Combine(Application.persistentDataPath, SaveFolder);
        var directory = new DirectoryInfo(directoryPath);
        if (!directory.Exists)
        {
            directory.Create();
        }
        // Only files directly in the folder are returned; subfolders are not searched.
        return directory.GetFiles(SearchPattern, SearchOption.TopDirectoryOnly);
    }

    /// <summary>
    /// Field numbers define the stored format, so renumbering or reusing them makes existing files
    /// read wrongly.
    /// </summary>
    [ProtoContract]
    public class Header
    {
        [ProtoMember(1)] public int major;
        [ProtoMember(2)] public int minor;
        /// <summary>
        /// Holds DateTime.ToBinary output; read it back with DateTime.FromBinary.
        /// </summary>
        [ProtoMember(3)] public long date;
        [ProtoMember(4)] public int secondsPlayed;
        [ProtoMember(5)] public int followerCount;
        [ProtoMember(6)] public int cityCount;
        [ProtoMember(7)] public CauseOfDeath lastDeath;
        [ProtoMember(8)] public int cycleCount;
        /// <summary>
        /// CreateData stores ScreenshotWidth times ScreenshotHeight pixels here, 150 x 150 =
        /// 22,500.
        /// </summary>
        [ProtoMember(9)] public Color32[] screenshot;
        [ProtoMember(10)] public int playthrough;
        [ProtoMember(11)] public string name;

        public const int ScreenshotWidth = 150;
        public const int ScreenshotHeight = 150;
        public const string PlaythroughKey = "Playthrough";
    }

    [ProtoContract]
    public class Body
    {
        [ProtoMember(1)]
        public HistoryEvents.HistoryEvent[] historyEvents;
        [ProtoMember(2)]
        public StatisticsData statistics;
    }

    /// <summary>
    /// Not a ProtoContract; Save and Load write and read its two parts as separate messages.
    /// </summary>
    public class Data
    {
        public Header header;
        public Body body;
    }

    public static Data CreateData(SaveDataContext context)
    {
        // Needs at least one island, since islands[0] is read unconditionally; a missing second or
        // third island leaves its position at the origin.
        var islandCount = context.world.islands.Count;
        var firstIslandPosition = Vector3.zero;
        var secondIslandPosition = Vector3.zero;
        var thirdIslandPosition = Vector3.zero;
        firstIslandPosition = context.world.islands[0].transform.position;
        if (islandCount > 1)
        {
            secondIslandPosition = context.world.islands[1].transform.position;
        }
        if (islandCount > 2)
        {
            thirdIslandPosition = context.world.islands[2].transform.position;
        }

        var cityPosition = context.map.FirstCityPosition;
        // Sums the vectors from each island position to the city, so the camera sits on the far
        // side of the city from them. Example: city at (10,0,0) and one island at the origin gives
        // (30,0,0), normalized to (1,0,0), so the relative offset is (90,40,0) and the camera is
        // at (100,40,0), looking back along (-90,-40,0). A zero sum normalizes to zero, leaving
        // the offset at (0,40,0).
        var cameraOffset = (cityPosition - firstIslandPosition) + (cityPosition - secondIslandPosition) + (cityPosition - thirdIslandPosition);
        var cameraRelativePosition = 90f * Vector3.Normalize(cameraOffset) + 40f * Vector3.up;

        var cameraPosition = cityPosition + cameraRelativePosition;
        var cameraRotation = Quaternion.LookRotation(-cameraRelativePosition, Vector3.up);
        var screenshot = Screenshot(cameraPosition,
                cameraRotation,
                80f,
                Header.ScreenshotWidth,
                Header.ScreenshotHeight,
                TextureFormat.RGB24,
                false);
        // Pixels are copied out first, so the texture can be destroyed right away.
        var pixels = screenshot.GetPixels32();
        GameObject.Destroy(screenshot);

        // Records format version 1.12; the name falls back to an empty string when none is set,
        // and PlayerPrefs.GetInt yields 0 when the playthrough key is missing.
        var saveData = new Data
        {
            header = new Header
            {
                major = 1,
                minor = 12,
                date = DateTime.Now.ToBinary(),
                secondsPlayed = Mathf.FloorToInt(context.gameTime.unscaledTotalTime),
                followerCount = context.statistics.Data.totalFollowerCount,
                cityCount = context.statistics.Data.totalCityCount,
                lastDeath = context.statistics.Data.mostCommonCauseOfDeath,
                cycleCount = context.statistics.Data.cycleCount,
                screenshot = pixels,
                playthrough = PlayerPrefs.GetInt(Header.PlaythroughKey),
                name = context.name.ValueOr(string.Empty)
            },
            body = new Body
            {
                statistics = context.statistics.Data,
                historyEvents = HistoryManager.GetInstance().historyEvents.ToArray()
            }
        };
        return saveData;
    }

    /// <summary>
    /// Renders one frame with a temporary camera that copies Camera.main's culling mask, so a main
    /// camera must exist. The caller owns the returned texture and must destroy it.
    /// </summary>
    private static Texture2D Screenshot(Vector3 position, 
        Quaternion rotation, 
        float fieldOfView, 
        int pixelWidth, 
        int pixelHeight, 
        TextureFormat format, 
        bool mipmap)
    {
        var camera = new GameObject().AddComponent<Camera>();
        var renderTexture = new RenderTexture(pixelWidth, pixelHeight, 24);

        camera.transform.position = position;
        camera.transform.rotation = rotation;
        camera.fieldOfView = fieldOfView;
        camera.rect = new Rect(0, 0, 1, 1);
        camera.targetTexture = renderTexture;
        camera.cullingMask = Camera.main.cullingMask;
        // Disabled so it does not also render every frame; Render draws exactly once into the
        // target texture.
        camera.enabled = false;
        camera.Render();

        camera.targetTexture = null;
        GameObject.Destroy(camera.gameObject);

        // ReadPixels copies from RenderTexture.active, so the render texture must be made active
        // first and cleared afterward.
        RenderTexture.active = renderTexture;
        var texture = new Texture2D(pixelWidth, pixelHeight, format, mipmap);
        texture.ReadPixels(new Rect(0, 0, pixelWidth, pixelHeight), 0, 0);
        texture.Apply();
        RenderTexture.active = null;
        GameObject.Destroy(renderTexture);

        return texture;
    }

    public static bool Save(Stream output, Data data)
    {
        try
        {
            // The length prefix lets LoadHeader stop after the header; the body has no prefix and
            // is read to the end of the stream. On an exception the stream may already hold part
            // of the data.
            model.SerializeWithLengthPrefix(output, data.header, typeof (Header), PrefixStyle.Base128, 1);
            model.Serialize(output, data.body);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return false;
        }
        return true;

    }

    public static bool Load(Stream input, out Data data)
    {
        // A missing header makes Load return false with data null, before the body is read.
        data = Memory.New<Data>();
        data.header = LoadHeader(input);
        if (data.header == null)
        {
            data = null;
            return false;
        }
        try
        {
            data.body = (Body) model.Deserialize(input, null, typeof (Body));
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            data = null;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Leaves the stream just past the header, where Load continues with the body. Any exception is
    /// logged and gives null.
    /// </summary>
    public static Header LoadHeader(Stream input)
    {
        try
        {
            var header = (Header) model.DeserializeWithLengthPrefix(input, null, typeof (Header),
                PrefixStyle.Base128, 1);
            return header;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return null;
    }

    /// <summary>
    /// FileMode.Create truncates an existing file. Only FileNotFoundException is caught here; other
    /// open errors propagate to the caller.
    /// </summary>
    public static bool Save(string path, Data data)
    {
        try
        {
            using (var stream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                return Save(stream, data);
            }
        }
        catch (FileNotFoundException error)
        {
            Debug.LogWarning(error);
        }
        return false;
    }

    /// <summary>
    /// Only FileNotFoundException is caught; on that path data is null and the result is false.
    /// </summary>
    public static bool Load(string path, out Data data)
    {
        try
        {
            using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return Load(stream, out data);
            }
        }
        catch (FileNotFoundException error)
        {
            Debug.LogWarning(error);
        }
        data = null;
        return false;
    }

    public static Header LoadHeader(string path)
    {
        try
        {
            using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return LoadHeader(stream);
            }
        }
        catch (FileNotFoundException error)
        {
            Debug.LogWarning(error);
        }

        return null;
    }

    /// <summary>
    /// File.Delete does not throw for a file that is already gone, so that case returns true.
    /// Directory and IO errors are logged and give false.
    /// </summary>
    public static bool Delete(string path)
    {
        try
        {
            File.Delete(path);
            return true;
        }
        catch (DirectoryNotFoundException error)
        {
            Debug.LogErrorFormat("Error when deleting chronicler save - {0}", error);
        }
        catch (IOException error)
        {
            Debug.LogErrorFormat("Error when deleting chronicler save - {0}", error);
        }
        return false;
    }
}
