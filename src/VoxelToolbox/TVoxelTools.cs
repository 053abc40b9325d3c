/*
 * Groups one instance of each helper tool; Voxelizzer.tools holds the shared set, reached as
 * tools.world, tools.mesh and so on.
 */
namespace VoxelToolbox{
	public class TVoxelTools{
		public VoxelFaceTool face = new VoxelFaceTool();
		public VoxelMeshTool mesh = new VoxelMeshTool();
		public VoxelRasterTool rasterizer = new VoxelRasterTool();
		public VoxelWorldTool world = new VoxelWorldTool();
		public VoxelDataTool data = new VoxelDataTool();
		public VoxelInfoTool info = new VoxelInfoTool();
	}
}
