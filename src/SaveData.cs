using System;
using System.Reflection;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The format of a saved game: a length-prefixed header (field 1) followed by the body, which holds
/// the scene's saved systems. Loading merges the body into the systems already in the scene, so they
/// are never created by protobuf-net; the objects they hold are made by the types' Create factories.
/// </summary>
public static class SaveData
{
    public const int Major = 1;
    public const int Minor = 12;

    public static RuntimeTypeModel Model { get; private set; }

    public enum SupportResult
    {
        Supported,
        UnsupportedVersion,
        Unreadable
    }

    public static void Init()
    {
        Model = TypeModel.Create();
        Model.AutoAddMissingTypes = true;
        Model.AutoAddProtoContractTypesOnly = true;
        AddUnityTypes(Model);
        AddOptionTypes(Model);
        AddFactories(Model);
        Model.Add(typeof(Header), true);
        Model.Add(typeof(Body), true);
        AddContracts(Model);
    }

    /// <summary>
    /// Every contract type, with the subtypes it includes, is known before the first save: once a
    /// type's serializer exists, protobuf-net can no longer add subtypes to it.
    /// </summary>
    private static void AddContracts(RuntimeTypeModel model)
    {
        var contracts = new System.Collections.Generic.List<Type>();
        foreach (var type in typeof(SaveData).Assembly.GetTypes())
        {
            if (Attribute.IsDefined(type, typeof(ProtoContractAttribute), false) && !type.ContainsGenericParameters)
            {
                contracts.Add(type);
                if (!model.IsDefined(type))
                    model.Add(type, true);
            }
        }
        foreach (var type in contracts)
            AddAutoMembers(model, type);
        foreach (var type in contracts)
            AddItemReferences(model, type);
    }

    /// <summary>
    /// A list or array of a type saved by reference (AsReferenceDefault) holds its items by
    /// reference too, as a single member of that type does, so that an item held elsewhere as well
    /// stays one instance; protobuf-net applies the type's default to single members only. The
    /// same holds in the lists of a generic contract that a member holds (ProtoWrap.Queue's items).
    /// </summary>
    private static void AddItemReferences(RuntimeTypeModel model, Type type)
    {
        foreach (var member in model[type].GetFields())
        {
            var contract = member.ItemType == null ? null
                : (ProtoContractAttribute)Attribute.GetCustomAttribute(member.ItemType, typeof(ProtoContractAttribute), false);
            if (contract != null && contract.AsReferenceDefault && !member.ItemType.IsValueType)
                member.AsReference = true;
            if (member.MemberType.IsGenericType && Attribute.IsDefined(member.MemberType, typeof(ProtoContractAttribute), false))
                AddItemReferences(model, member.MemberType);
        }
    }

    /// <summary>
    /// The automatic protobuf setup: a saved member whose type is the game's own but no contract is
    /// saved all the same. A component (held by a saved object that also holds its state) is saved
    /// empty, so loading keeps the one already there; plain data is saved with its fields, in the
    /// order they are declared. A member marked IgnoreAutoProtobuf is left to the code that saves it.
    /// </summary>
    private static void AddAutoMembers(RuntimeTypeModel model, Type type)
    {
        const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (var member in type.GetMembers(members))
        {
            if (!Attribute.IsDefined(member, typeof(ProtoMemberAttribute)) || Attribute.IsDefined(member, typeof(IgnoreAutoProtobuf)))
                continue;
            var memberType = member is FieldInfo ? ((FieldInfo)member).FieldType : member is PropertyInfo ? ((PropertyInfo)member).PropertyType : null;
            if (memberType != null)
                AddAutoType(model, memberType);
        }
    }

    private static void AddAutoType(RuntimeTypeModel model, Type type)
    {
        if (type.IsArray)
        {
            AddAutoType(model, type.GetElementType());
            return;
        }
        if (type.IsGenericType)
        {
            foreach (var argument in type.GetGenericArguments())
                AddAutoType(model, argument);
            return;
        }
        if (type.Assembly != typeof(SaveData).Assembly || type.IsEnum || type.IsInterface || model.IsDefined(type)
            || Attribute.IsDefined(type, typeof(ProtoContractAttribute), false))
            return;
        var meta = model.Add(type, false);
        if (typeof(Component).IsAssignableFrom(type))
            return;
        int number = 1;
        foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (field.IsPublic || Attribute.IsDefined(field, typeof(SerializeField)))
            {
                meta.Add(number++, field.Name);
                AddAutoType(model, field.FieldType);
            }
        }
    }

    /// <summary>
    /// The engine's types that saved classes hold, as field lists, and meshes through a surrogate
    /// that keeps their vertices and triangles.
    /// </summary>
    public static void AddUnityTypes(RuntimeTypeModel model)
    {
        model.Add(typeof(Vector2), false).Add("x", "y");
        model.Add(typeof(Vector3), false).Add("x", "y", "z");
        model.Add(typeof(Quaternion), false).Add("x", "y", "z", "w");
        model.Add(typeof(Color32), false).Add("r", "g", "b", "a");
        model.Add(typeof(UnityEngine.Random.State), false).Add("s0", "s1", "s2", "s3");
        model.Add(typeof(Mesh), false).SetSurrogate(typeof(MeshSurrogate));
    }

    /// <summary>
    /// Each Option&lt;T&gt; that a saved member holds goes through a surrogate with whether it has a
    /// value and the value; a reference type's value stays one instance with the other saved
    /// references to it.
    /// </summary>
    private static void AddOptionTypes(RuntimeTypeModel model)
    {
        const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (var type in typeof(SaveData).Assembly.GetTypes())
        {
            foreach (var member in type.GetMembers(members))
            {
                var optionType = member is FieldInfo ? ((FieldInfo)member).FieldType : member is PropertyInfo ? ((PropertyInfo)member).PropertyType : null;
                if (optionType == null || !Attribute.IsDefined(member, typeof(ProtoMemberAttribute)) || !optionType.IsGenericType
                    || optionType.GetGenericTypeDefinition() != typeof(Smooth.Algebraics.Option<>) || model.IsDefined(optionType))
                    continue;
                var valueType = optionType.GetGenericArguments()[0];
                var surrogate = typeof(OptionSurrogate<>).MakeGenericType(valueType);
                model.Add(optionType, false).SetSurrogate(surrogate);
                model[surrogate][2].AsReference = !valueType.IsValueType && valueType != typeof(string);
            }
        }
    }

    [ProtoContract]
    public class OptionSurrogate<T>
    {
        [ProtoMember(1)] public bool isSome;
        [ProtoMember(2)] public T value;

        public static implicit operator OptionSurrogate<T>(Smooth.Algebraics.Option<T> option)
        {
            return new OptionSurrogate<T> { isSome = option.isSome, value = option.value };
        }

        public static implicit operator Smooth.Algebraics.Option<T>(OptionSurrogate<T> surrogate)
        {
            return surrogate == null || !surrogate.isSome ? Smooth.Algebraics.Option<T>.None : new Smooth.Algebraics.Option<T>(surrogate.value);
        }
    }

    /// <summary>
    /// Every contract type with a static Create(SerializationContext) is made through it on load;
    /// the context's Context is the SaveDataContext.
    /// </summary>
    private static void AddFactories(RuntimeTypeModel model)
    {
        foreach (var type in typeof(SaveData).Assembly.GetTypes())
        {
            if (!Attribute.IsDefined(type, typeof(ProtoContractAttribute), false))
                continue;
            var factory = type.GetMethod("Create", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(SerializationContext) }, null);
            if (factory != null && type.IsAssignableFrom(factory.ReturnType))
                model.Add(type, true).SetFactory(factory);
        }
    }

    /// <summary>
    /// Saves of another major version, or of a newer minor version than this build, are not loaded.
    /// </summary>
    public static SupportResult Support(Header header)
    {
        if (header == null)
            return SupportResult.Unreadable;
        return header.major == Major && header.minor <= Minor ? SupportResult.Supported : SupportResult.UnsupportedVersion;
    }

    [ProtoContract]
    public class Header
    {
        [ProtoMember(1)] public int major;
        [ProtoMember(2)] public int minor;
        [ProtoMember(3)] public long date;
        [ProtoMember(4)] public string name;

        /// <summary>
        /// The file the header was read from; not saved.
        /// </summary>
        public string fullPath;
    }

    /// <summary>
    /// Members are references so that an object saved here and held by another saved object stays
    /// one instance. The map comes last, so every other system is loaded when its own
    /// deserialization ends.
    /// </summary>
    [ProtoContract]
    public class Body
    {
        [ProtoMember(1, AsReference = true)] public GameTime gameTime;
        [ProtoMember(2, AsReference = true)] public GameTimeSpeeds gameTimeSpeeds;
        [ProtoMember(3, AsReference = true)] public World world;
        [ProtoMember(4, AsReference = true)] public CommandmentManager cmdManager;
        [ProtoMember(5, AsReference = true)] public CameraTransform camera;
        [ProtoMember(6, AsReference = true)] public SeasonManager seasonManager;
        [ProtoMember(7, AsReference = true)] public Statistics statistics;
        [ProtoMember(8, AsReference = true)] public CalendarProgressionSystem calendar;
        [ProtoMember(9, AsReference = true)] public CityCreator cityCreator;
        [ProtoMember(10, AsReference = true)] public GlobalFaith globalFaith;
        [ProtoMember(11, AsReference = true)] public GodCurrency godCurrency;
        [ProtoMember(12, AsReference = true)] public GamePace gamePace;
        [ProtoMember(13, AsReference = true)] public DoctrineManager doctrineManager;
        [ProtoMember(14, AsReference = true)] public War war;
        [ProtoMember(15, AsReference = true)] public AssociationList associationList;
        [ProtoMember(16, AsReference = true)] public WordTreeDiscovery wordTreeDiscovery;
        [ProtoMember(17, AsReference = true)] public TechTreeManager techTreeManager;
        [ProtoMember(18, AsReference = true)] public Tutorial.TutorialManager tutorialManager;
        [ProtoMember(19, AsReference = true)] public AdvisorManager advisorManager;
        [ProtoMember(20, AsReference = true)] public AncestorScreen ancestorScreen;
        [ProtoMember(21, AsReference = true)] public InformationPanel informationPanel;
        [ProtoMember(22, AsReference = true)] public DeathQueueSaveData deathQueue;
        [ProtoMember(23, AsReference = true)] public MonumentLibrary monumentLibrary;
        [ProtoMember(24, AsReference = true)] public HistoryManager historyManager;
        [ProtoMember(25, AsReference = true)] public Map map;

        /// <summary>
        /// The systems of the running scene, inactive ones included; a system missing from the
        /// scene stays null and is neither saved nor loaded.
        /// </summary>
        public static Body FromScene(SaveDataContext context)
        {
            return new Body
            {
                gameTime = context.gameTime,
                gameTimeSpeeds = context.gameTimeSpeeds,
                world = context.world,
                cmdManager = context.cmdManager,
                camera = context.camera,
                seasonManager = context.seasonManager,
                statistics = context.statistics,
                calendar = Object.FindObjectOfType<CalendarProgressionSystem>(true),
                cityCreator = Object.FindObjectOfType<CityCreator>(true),
                globalFaith = Object.FindObjectOfType<GlobalFaith>(true),
                godCurrency = Object.FindObjectOfType<GodCurrency>(true),
                gamePace = Object.FindObjectOfType<GamePace>(true),
                doctrineManager = Object.FindObjectOfType<DoctrineManager>(true),
                war = Object.FindObjectOfType<War>(true),
                associationList = Object.FindObjectOfType<AssociationList>(true),
                wordTreeDiscovery = Object.FindObjectOfType<WordTreeDiscovery>(true),
                techTreeManager = Object.FindObjectOfType<TechTreeManager>(true),
                tutorialManager = Object.FindObjectOfType<Tutorial.TutorialManager>(true),
                advisorManager = Object.FindObjectOfType<AdvisorManager>(true),
                ancestorScreen = Object.FindObjectOfType<AncestorScreen>(true),
                informationPanel = Object.FindObjectOfType<InformationPanel>(true),
                deathQueue = Object.FindObjectOfType<DeathQueueSaveData>(true),
                monumentLibrary = Object.FindObjectOfType<MonumentLibrary>(true),
                historyManager = Object.FindObjectOfType<HistoryManager>(true),
                map = context.map
            };
        }
    }

    [ProtoContract]
    public class MeshSurrogate
    {
        [ProtoMember(1)] public Vector3[] vertices;
        [ProtoMember(2)] public int[] triangles;

        public static implicit operator MeshSurrogate(Mesh mesh)
        {
            return mesh == null ? null : new MeshSurrogate { vertices = mesh.vertices, triangles = mesh.triangles };
        }

        public static implicit operator Mesh(MeshSurrogate surrogate)
        {
            if (surrogate == null)
                return null;
            // Vertices first: the triangles index into them.
            var mesh = new Mesh();
            mesh.vertices = surrogate.vertices ?? new Vector3[0];
            mesh.triangles = surrogate.triangles ?? new int[0];
            return mesh;
        }
    }
}
