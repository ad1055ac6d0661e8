using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using BackendLibrary.CacheFolder;

namespace BackendLibrary.LogFolder
{
	/// <summary>
	/// Log lines kept on disk in boxes of 50 ("logs/box_N.json" in the data folder); the box being
	/// filled is never reported as full.
	/// </summary>
	public class CachedDebugLogs
	{
		private const int BoxSize = 50;
		private const int MaxBoxes = 20;

		private readonly object _lock = new object();
		private int _openBox;
		private string _openPath;
		private List<LogItem> _openItems;

		private static string Folder => Path.Combine(CachePaths.Root, "logs");

		private static string BoxPath(int boxNumber) => Path.Combine(Folder, "box_" + boxNumber + ".json");

		public IEnumerable<int> GetFullBoxNumbers()
		{
			lock (_lock)
			{
				Open();
				return BoxNumbers().Where(number => number != _openBox).OrderBy(number => number).ToList();
			}
		}

		/// <summary>
		/// The box's items, or null when it cannot be read.
		/// </summary>
		public LogItem[] LoadFromCacheBox(int boxNumber)
		{
			lock (_lock)
			{
				try
				{
					return JsonSerializer.Deserialize<LogItem[]>(File.ReadAllText(BoxPath(boxNumber)));
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("Could not read log box " + boxNumber + ": " + e.Message);
					return null;
				}
			}
		}

		public void DeleteCacheBox(int boxNumber)
		{
			lock (_lock)
			{
				File.Delete(BoxPath(boxNumber));
			}
		}

		/// <summary>
		/// Appends a line to the open box; a full box is closed and a new one opened.
		/// </summary>
		internal void Add(LogItem item)
		{
			lock (_lock)
			{
				try
				{
					Open();
					_openItems.Add(item);
					Directory.CreateDirectory(Folder);
					File.WriteAllText(_openPath, JsonSerializer.Serialize(_openItems));
					if (_openItems.Count >= BoxSize)
					{
						foreach (int old in BoxNumbers().OrderByDescending(number => number).Skip(MaxBoxes))
						{
							File.Delete(BoxPath(old));
						}
						_openBox++;
						_openPath = BoxPath(_openBox);
						_openItems = new List<LogItem>();
					}
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("Could not cache log line: " + e.Message);
				}
			}
		}

		/// <summary>
		/// Finds the box to fill: the newest one while it has room. Runs again when the data folder
		/// changed or the open box was deleted.
		/// </summary>
		private void Open()
		{
			if (_openItems != null && _openPath == BoxPath(_openBox) && (_openItems.Count == 0 || File.Exists(_openPath)))
			{
				return;
			}
			List<int> numbers = BoxNumbers();
			_openBox = numbers.Count == 0 ? 0 : numbers.Max();
			_openPath = BoxPath(_openBox);
			_openItems = File.Exists(_openPath) ? LoadFromCacheBox(_openBox)?.ToList() : new List<LogItem>();
			if (_openItems == null || _openItems.Count >= BoxSize)
			{
				_openBox++;
				_openPath = BoxPath(_openBox);
				_openItems = new List<LogItem>();
			}
		}

		private static List<int> BoxNumbers()
		{
			if (!Directory.Exists(Folder))
			{
				return new List<int>();
			}
			var numbers = new List<int>();
			foreach (string file in Directory.GetFiles(Folder, "box_*.json"))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				if (int.TryParse(name.Substring(4), out int number))
				{
					numbers.Add(number);
				}
			}
			return numbers;
		}
	}
}
