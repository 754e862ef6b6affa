/*
 * Pairs a verb with a target word as a serializable value whose equality compares XOR-combined
 * hash codes.
 */
using System;

namespace Sylatro
{
	[Serializable]
	public class ActionTarget
	{
		public Verb action;
		public Word target;

		public ActionTarget (Verb action, Word target)
		{
			this.action = action;
			this.target = target;
		}

        public override string ToString()
        {
            return string.Format("Action Target ({0}, {1})", action, target);
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            return GetHashCode() == obj.GetHashCode();
        }

        public override int GetHashCode()
        {
            // Both fields must be non-null, because each is dereferenced.
            return action.GetHashCode() ^ target.GetHashCode();
        }
	}
}
