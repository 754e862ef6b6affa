/*
 * Agent subclass that uses the SimpleFollower component on the same object, fetched in Awake, as
 * both action performer and walkable, keeping the base order handling.
 */
namespace Sylatro {

	using ProtoBuf;

	[ProtoContract(AsReferenceDefault = true)]
	public class SimpleFollowerAgent : Agent {

		
		/// <summary>
		/// SimpleFollower controller
		/// </summary>
		private SimpleFollower simpleFollower;


		public override IActionPerformer ActionPerformer { get { return simpleFollower; } }

		public override IWalkable Walkable { get { return simpleFollower; } }


		protected void Awake() {
			// Without a SimpleFollower component, this stays null and both properties return null.
			simpleFollower = GetComponent<SimpleFollower>();
		}


	}
}
