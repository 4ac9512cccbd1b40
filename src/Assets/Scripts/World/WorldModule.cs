#region Using Declarations

using RunTime.Managers.ActivityLog;
using RunTime.Managers.LayerManaging;
using UnityEngine;
using UnityEngine.SceneManagement;
using static ExplorerCamera;
using static InfosEnum;

#endregion Using Declarations

#region TerrainBoundaries

// Structure pour stocker les limites des terrains commandés par l'utilisateur
public struct TerrainBoundaries
{
	public int xmin;        // Limite en x minimum
	public int xmax;        // Limite en x maximum
	public int ymin;        // Limite en y minimum
	public int ymax;        // Limite en y maximum
	public int xTopLeft;    // X du toplefttile des limites des terrains
	public int yTopLeft;    // Y du toplefttile des limites des terrains

	public TerrainBoundaries(int xmin, int xmax, int ymin, int ymax, int tlxcoord, int tlycoord)
	{
		this.xmin = xmin;
		this.xmax = xmax;
		this.ymin = ymin;
		this.ymax = ymax;

		this.xTopLeft = tlxcoord;
		this.yTopLeft = tlycoord;
	}

	public override string ToString()
	{
		return (xmin + ", " + xmax + ", " + ymin + ", " + ymax + ", " + xTopLeft + ", " + yTopLeft);
	}
}

#endregion TerrainBoundaries
