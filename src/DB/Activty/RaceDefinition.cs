// using DB.Garage; (no such namespace in this version)
namespace DB.Activty
{
	/// <summary>
	/// Pairs a race type with a race length. Both fields are readonly, so a value can't be changed
	/// after it is built. The five static presets are built once in the static constructor, which
	/// runs before any static member is first used. default(RaceDefinition) holds the zero value of
	/// each enum.
	/// </summary>
	public struct RaceDefinition
	{
		public readonly RaceType type;

		public readonly RaceLength length;

		public static readonly RaceDefinition drag_402;

		public static readonly RaceDefinition drag_804;

		public static readonly RaceDefinition expert_402;

		public static readonly RaceDefinition expert_804;

		public static readonly RaceDefinition rollon_402;

		public RaceDefinition(RaceType type, RaceLength length)
		{
			this.type = type;
			this.length = length;
		}
		static RaceDefinition()
		{
			drag_402 = new RaceDefinition(RaceType.drag, RaceLength.quarter);
			drag_804 = new RaceDefinition(RaceType.drag, RaceLength.half);
			// The expert presets use the same two lengths as the plain drag ones.
			expert_402 = new RaceDefinition(RaceType.expert_drag, RaceLength.quarter);
			expert_804 = new RaceDefinition(RaceType.expert_drag, RaceLength.half);
			rollon_402 = new RaceDefinition(RaceType.rollon_drag, RaceLength.quarter);
		}
	}
}
