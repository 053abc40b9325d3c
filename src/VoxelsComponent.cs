/*
 * On Awake, sets up the shared atlas from the inspector texture and tile grid, then creates the
 * actor on this game object.
 */
using UnityEngine;
using VoxelToolbox;

public class VoxelsComponent : MonoBehaviour {

	[Header("Voxellizer setup")]
	public Texture2D atlasTexture;
	public float voxelSize = 1.0f;
	public int tileSizeX = 8;
	public int tileSizeY = 8;
	
	public TVoxelActor actor;
	public string name = "VoxelActor";

	void  Awake () {
		Init();
	}
	
	public void Init (){
		Voxelizzer.atlas.Create(atlasTexture, tileSizeX, tileSizeY);
		actor = TVoxelActor.Create(voxelSize, gameObject, name);
	}
	
}
