/*
 * Keeps per-player score entries keyed by uid, sorts them highest first, and sends them over the
 * network. Reset zeroes scores and raises each entry's update counter, and Merge copies a remote
 * score only when its counter is higher. Serialize writes a count, then each entry's fields in the
 * order Deserialize reads them.
 */
using System.Collections.Generic;
namespace Oblerio
{
	public class ScoreItem
	{
		public int uid = -1;
		public string name;
		public int score;
		public int update;
		public ScoreItem()
		{
		}
		public void Serialize(TpsNetworkWriter writer)
		{
			writer.Write(uid);
			writer.Write(score);
			writer.Write(update);
			writer.Write(name);
		}
		public void Deserialize(TpsNetworkReader reader)
		{
			uid = reader.ReadInt32();
			score = reader.ReadInt32();
			update = reader.ReadInt32();
			name = reader.ReadString();
		}
	}
	public class ScoreList : List<ScoreItem>
	{
		public ScoreList()
		{
		}
		public ScoreItem GetById(int uid)
		{
			foreach(ScoreItem i in this)
				if (i.uid == uid)
					return i;
			 return null;
		}
		public void Sort()
		{
			base.Sort(delegate(ScoreItem p1, ScoreItem p2)
			{
				// Negating the comparison gives descending order, so 10 sorts before 3.
				return -p1.score.CompareTo(p2.score);
			});
		}
		public void Reset()
		{
			foreach(ScoreItem i in this)
			{
				i.score = 0;
				i.update ++;
			}
		}
		public void Merge(ScoreList remote_scores)
		{
			foreach(ScoreItem c_item in remote_scores)
			{
				bool found = false;
				ScoreItem item = GetById(c_item.uid);
				if (item != null)
				{
					if(c_item.update > item.update)
					{
						item.score = c_item.score;
						item.update = c_item.update;
					}
					found = true;
				}

				if (!found)
					Add(c_item);
			}
		}

		public void Serialize(TpsNetworkWriter writer)
		{
			writer.Write(Count);
			foreach(ScoreItem i in this)
				i.Serialize(writer);
		}
		public void Deserialize(TpsNetworkReader reader)
		{
			int count = reader.ReadInt32();
			// Entries are appended to whatever the list already holds.
			for(int i = 0; i < count; i++)
			{
				ScoreItem item = new ScoreItem();
				item.Deserialize(reader);
				Add(item);
			}
		}
	}
}
