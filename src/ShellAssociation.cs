/*
 * Declares a protobuf contract whose two private fields occupy member numbers 1 and 2.
 */
using ProtoBuf;


[ProtoContract]
public class ShellAssociation {
    [ProtoMember(1)]
    Commandment   _NOT_USED_commandment;
    [ProtoMember(2)]
    CommandmentFoundation _NOT_USED_foundation;
}
