/*
 * Asset that links event types to icon sprites by position, where each enum value is an index into
 * the list and several types may share one sprite.
 */
using System.Collections.Generic;
using System.Linq;
using Smooth.Algebraics;
using UnityEngine;


[CreateAssetMenu]
public class HistoryEventIcons : ScriptableObject
{
    [EventIconType]
    public List<Sprite> sprites = new List<Sprite>(24);

    /// <summary>
    /// Casts the enum to an index, so a type without a slot in the list throws.
    /// </summary>
    public Sprite                              GetSprite(HistoryEvents.EventType eventType) => sprites[(int) eventType];
    /// <summary>
    /// Returns the first type that uses the sprite, or None if no type uses it.
    /// </summary>
    public Option<HistoryEvents.EventType>     SpriteEventType(Sprite                              sprite) { for(var i=0;i<sprites.Count;i++) if(sprites[i]==sprite) return Option.Some<HistoryEvents.EventType>((HistoryEvents.EventType) i); return Option<HistoryEvents.EventType>.None; }
    /// <summary>
    /// Returns every type that uses the sprite, in index order.
    /// </summary>
    public IEnumerable<HistoryEvents.EventType> SpriteEventTypes(Sprite sprite) => sprites.Zip(Enumerable.Range(0, sprites.Count), Tuple.Create)
                                                                                           .Where(t => t._1 == sprite).Select(t => t._2).Cast<HistoryEvents.EventType>();
}
