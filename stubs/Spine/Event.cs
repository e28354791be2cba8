// Stands in for Spine's Event and EventData (spine-csharp): a named key of an animation. The placeholder
// animations here have no keys, so none is raised.
namespace Spine
{
	public class EventData
	{
		readonly string name;

		public EventData(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}
	}

	public class Event
	{
		public readonly EventData data;

		public Event(EventData data)
		{
			this.data = data;
		}

		public EventData Data
		{
			get { return data; }
		}

		public override string ToString()
		{
			return data.Name;
		}
	}
}
