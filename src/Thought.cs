using ProtoBuf;

/// <summary>
/// What a follower or a city can think about: the trigger that raises it and how it is refreshed.
/// Values.Thoughts hands these out by trigger.
/// </summary>
[System.Serializable]
public class Thought
{
    public ThoughtTrigger trigger;
    /// <summary>
    /// Slow thoughts are kept through a quick refresh and only picked again on a full one.
    /// </summary>
    public bool slow;
    /// <summary>
    /// Shown once and then untriggered in the collection that holds it.
    /// </summary>
    public bool triggersOnce;

    /// <summary>
    /// What a triggered thought is about: a follower, a city or a resource. Its text fills the
    /// thought's string. One target is often held by several followers (a thought triggered in all
    /// of a city's followers) and by their picked thoughts, so it is saved as one shared reference.
    /// </summary>
    [ProtoContract(AsReferenceDefault = true)]
    public class ArgumentTarget
    {
        public Follower follower;
        // A follower who has died is saved as none, as it reads once it is gone: loading it would
        // bring it back as a follower of no city.
        [ProtoMember(1, AsReference = true)]
        private Follower savedFollower
        {
            get { return follower != null && follower.IsAlive ? follower : null; }
            set { follower = value; }
        }
        [ProtoMember(2, AsReference = true)]
        public City city;
        [ProtoMember(3)]
        public Resource resource = Resource.Undefined;

        private ArgumentTarget() { }

        public ArgumentTarget(Follower follower)
        {
            this.follower = follower;
        }

        public ArgumentTarget(City city)
        {
            this.city = city;
        }

        public ArgumentTarget(Resource resource)
        {
            this.resource = resource;
        }

        public override string ToString()
        {
            if (follower != null) return follower.CurrentName;
            if (city != null) return city.CityName;
            return resource.ToString();
        }
    }
}
