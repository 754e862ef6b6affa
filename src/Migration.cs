/// <summary>
/// A follower's move to another city. A follower is migrating while it holds one; the move ends
/// by clearing it.
/// </summary>
public class Migration
{
}
