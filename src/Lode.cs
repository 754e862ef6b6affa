/*
 * Groups tiles of one ore type with a usage flag for protobuf-net, storing tiles as references;
 * valid once holding at least ten tiles.
 */
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract(AsReferenceDefault = true)]
public class Lode
{
  const int ValidTileCount = 10;

  [ProtoMember (2)]
  public bool isUsed = false;

  [ProtoMember(1, AsReference = true)]
  public List<Tile> tiles = Memory.New<List<Tile>>();

  [ProtoMember(3)]
  public OreType type;

  public Island island;

  #region queries
  public bool IsValid
  {
    get { return tiles.Count >= ValidTileCount; }
  }
  #endregion
}
