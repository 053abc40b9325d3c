using UnityEngine;
using VoxelToolbox;
using Xunit;

public class StartTests {
	[Fact]
	public void AwakeBuildsTheAtlasAndRegistersTheActorOnItsObject () {
		Fresh.Reset();
		GameObject holder = new GameObject("Holder");
		holder.SetActive(false);
		VoxelsComponent component = holder.AddComponent<VoxelsComponent>();
		component.atlasTexture = new Texture2D(64, 64);
		component.name = "Started";
		Assert.Null(component.actor);

		holder.SetActive(true);

		Assert.Same(holder, component.actor.gameObject);
		Assert.Same(component.actor, Voxelizzer.actors.Find("Started"));
		Assert.Equal(new Vector2(0.125f, 0.125f), Voxelizzer.atlas.GetMaterialUV(9)[3]);
		Assert.Same(Voxelizzer.atlas.material, holder.GetComponent<MeshRenderer>().material);
		Object.Destroy(holder);
	}
}
