using UnityEngine;

public static class GameLayers
{
	#region Masks
	public static readonly int CharacterLayer = LayerMask.GetMask("Character");
	public static readonly int VehicleLayer = LayerMask.GetMask("Vehicle");
	public static readonly int CharacterSupportLayer = LayerMask.GetMask("CharacterSupport");
	public static readonly int CharacterStuffLayer = CharacterLayer | VehicleLayer | CharacterSupportLayer;
	public static readonly int AdditionalCharacterStuffLayer = LayerMask.GetMask("AdditionalCharacter", "AdditionalVehicle", "AdditionalCharacterSupport");
	public static readonly int StaticLayer = LayerMask.GetMask("Static");
	public static readonly int DynamicLayer = LayerMask.GetMask("Dynamic");
	public static readonly int ObstacleLayer = LayerMask.GetMask("Obstacle");
	public static readonly int ObstaclesCollideLayer = StaticLayer | DynamicLayer | ObstacleLayer | CharacterStuffLayer;
	#endregion

	#region Public functions
	public static bool CheckLayer(int layer, int mask)
	{
		return ((1 << layer) & mask) != 0;
	}
	#endregion
}
