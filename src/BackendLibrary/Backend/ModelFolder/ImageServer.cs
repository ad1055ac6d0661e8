using System.Collections.Generic;

namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>A server images are downloaded from; the lowest Priority is tried first.</summary>
	public class ImageServer
	{
		public string Url { get; set; }
		public int Priority { get; set; }

		/// <summary>Orders image servers by ascending Priority.</summary>
		public static IComparer<ImageServer> PriorityComparator { get; } =
			Comparer<ImageServer>.Create((a, b) => a.Priority.CompareTo(b.Priority));

		public override bool Equals(object obj)
		{
			var other = obj as ImageServer;
			return other != null && other.Url == Url && other.Priority == Priority;
		}

		public override int GetHashCode()
		{
			return (Url ?? "").GetHashCode() * 31 + Priority;
		}
	}
}
