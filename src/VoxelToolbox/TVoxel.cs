/*
 * Holds one voxel: its position inside a chunk, its scale, six face records and a change state.
 * Both constructors fill the six face slots using the face index constants, so faces[i] always
 * lines up with those indices. SetSurface then copies texture ids and colors onto the faces,
 * taking per-face arrays when they are present and otherwise one shared value for all six.
 */
using UnityEngine;
using static VoxelToolbox.VoxelEnums;
namespace VoxelToolbox{
	public class TVoxel : DataForSerialize{
		//DEFAULT DECLARATIONS
		public Vector3i localPosition = Vector3i.zero;
		public float scale = 1f;
		/// <summary>
		/// Indexed by the TVoxelFace constants; facesCount sets the array length and bounds every
		/// loop over the faces.
		/// </summary>
		public TVoxelFace[] faces;
		public int facesCount = 6;
		public VoxelState state;
		public float minLight = 0.25f, maxLight = 1f, Light = 1f;
		//CONSTRUCTORS
		public TVoxel(){
			this.faces = new TVoxelFace[this.facesCount];
			this.faces[TVoxelFace.FRONT] = new TVoxelFace(TVoxelFace.FRONT);
			this.faces[TVoxelFace.RIGHT] = new TVoxelFace(TVoxelFace.RIGHT);
			this.faces[TVoxelFace.BACK] = new TVoxelFace(TVoxelFace.BACK);
			this.faces[TVoxelFace.LEFT] = new TVoxelFace(TVoxelFace.LEFT);
			this.faces[TVoxelFace.TOP] = new TVoxelFace(TVoxelFace.TOP);
			this.faces[TVoxelFace.DOWN] = new TVoxelFace(TVoxelFace.DOWN);
			this.state = VoxelState.New;
		}
		public TVoxel(Vector3i position, float voxelScale, TVoxelSurfaceDefinition surface){
			this.faces = new TVoxelFace[this.facesCount];
			this.faces[TVoxelFace.FRONT] = new TVoxelFace(TVoxelFace.FRONT);
			this.faces[TVoxelFace.RIGHT] = new TVoxelFace(TVoxelFace.RIGHT);
			this.faces[TVoxelFace.BACK] = new TVoxelFace(TVoxelFace.BACK);
			this.faces[TVoxelFace.LEFT] = new TVoxelFace(TVoxelFace.LEFT);
			this.faces[TVoxelFace.TOP] = new TVoxelFace(TVoxelFace.TOP);
			this.faces[TVoxelFace.DOWN] = new TVoxelFace(TVoxelFace.DOWN);
			this.scale = voxelScale;
			this.localPosition = position;
			// Surface may be null, as SetVoxel does before it assigns its own face array, so only
			// a non-null surface is applied.
			if (surface != null) 
				this.SetSurface(surface);
			this.state = VoxelState.New;
		}
		//PUBLIC METHODS
		public void SetSurface(TVoxelSurfaceDefinition surface){
			// When the per-face array is present it is read at indices 0 to facesCount-1, so it
			// needs at least six entries.
			if (surface.facesAtlasTextureID == null) { 
				for(int i=0; i<this.facesCount; i++)
					this.faces[i].atlasTextureID = surface.atlasTextureID;
			} else {
				for(int i=0; i<this.facesCount; i++)
					this.faces[i].atlasTextureID = surface.facesAtlasTextureID[i];
			}
			// Same rule for colors: a null facesColor gives every face voxelColor, while an array
			// needs one entry per face.
			if (surface.facesColor == null) { 
				for(int i=0; i<this.facesCount; i++)
					this.faces[i].color = surface.voxelColor;
			} else {
				for(int i=0; i<this.facesCount; i++)
					this.faces[i].color = surface.facesColor[i];
			}
		}
	}
}
