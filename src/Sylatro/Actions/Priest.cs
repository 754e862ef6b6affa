/*
 * Simple follower action that reports the Priest type, returns no target and has nothing to clear.
 * It holds only serialized reference fields with proto tags 1, 2, 4 and 6.
 */
using ProtoBuf;
using UnityEngine;
using System;

namespace Sylatro.Actions
{
    [ProtoContract]
    public class Priest : SimpleFollowerAction
    {
        [ProtoMember(1, AsReference = true)] private ITarget _NOT_USED_targetCity;
        [ProtoMember(2, AsReference = true)] private ITarget _NOT_USED_fromCity;

        [ProtoMember(6, AsReference = true)] private ITarget _NOT_USED_theirPriest;
        [ProtoMember(4, AsReference = true)] private CommandmentAssociation _NOT_USED_association;

        public override SimpleFollowerActionType Type { get => SimpleFollowerActionType.Priest; }
        public override ITarget GetTarget() => null;
        public override void OnClear() { }
    }
}
