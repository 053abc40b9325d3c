/*
 * Plays a flipbook of meshes by swapping the mesh on an actor of its own, created in the
 * constructor, at a fixed interval. AddFrame appends a frame and moves endFrame to the frame
 * count. Play starts a coroutine on the shared CoroutineExecutor that shows frames[currentFrame]
 * and then advances the frame by the loop mode. Stop, or reaching the end in None mode, clears
 * isPlayed, and the loop exits when its wait ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace VoxelToolbox {
	public class TVoxelActorAnimation {
		
		private List<Mesh> frames;
		private TVoxelActor animActor;

		private bool isPlayed;
		private bool isPaused;
		/// <summary>
		/// Either +1 or -1; only the PingPong branch reads or flips it.
		/// </summary>
		private int animDirection = 1;
		private int updateRun;

		public float animationSpeed = 1.0f;
		public string name;

		public int startFrame;
		public int endFrame;
		public int currentFrame;

		public VoxelEnums.AnimLoopMode loopMode;

		public TVoxelActorAnimation (string name, float animSpeed, VoxelEnums.AnimLoopMode loopMode){
			this.name = name;

			animActor = TVoxelActor.Create(1.0f, null, name);
		
			animationSpeed = animSpeed;
			this.loopMode =loopMode;

			frames = new List<Mesh>();
		}
		
		public void AddFrame(TVoxelActor actorFrame){
			Mesh newFrame = actorFrame.gameObject.GetComponent<MeshFilter>().mesh;
			frames.Add(newFrame);
			
			endFrame = frames.Count;
		}
		
		public void AddFrame(Mesh mesh){
			frames.Add(mesh);
			endFrame = frames.Count;
		}
		
		public void Play (){
			// Returning here keeps a second Play call from starting another loop.
			if (isPlayed) return;
			isPlayed = true;
			isPaused = false;
			Singleton<CoroutineExecutor>.instance.Execute(CoUpdate());
		}
		
		public void Stop (){
			isPlayed = false;
			isPaused = false;
		}
		
		
		public void Pause (){
			// Toggles; a paused loop keeps waking but neither swaps the mesh nor advances.
			isPaused = !isPaused;
		}
		
		public void Reset (){
			currentFrame = startFrame;
		}

		
		public IEnumerator CoUpdate (){
			// Only the latest update loop goes on, so Stop and Play before a wait ends leave one.
			int run = ++updateRun;
			while (isPlayed && run == updateRun){
				if (!isPaused){
					// At least one frame must be added before Play, or this index fails.
					animActor.gameObject.GetComponent<MeshFilter>().mesh = frames[currentFrame];
					GetNextAnimationFrame ();
				}
				// animationSpeed is seconds per frame, so larger values play slower.
				yield return new WaitForSeconds(animationSpeed);
			}
		}
		
		
		public void GetNextAnimationFrame (){
			
			// After the last frame it rewinds to 0 and clears isPlayed, so the loop ends once its
			// wait finishes.
			if (loopMode == VoxelEnums.AnimLoopMode.None){
				currentFrame++;
				if (currentFrame >=  endFrame){
					currentFrame = 0;
					isPlayed = false;
					isPaused = false;
				}
			}
			
			if (loopMode == VoxelEnums.AnimLoopMode.Loop){
				currentFrame++;
				if (currentFrame >=  endFrame){
					currentFrame = 0;
				}
			}
			
			// The end frames repeat at each turn: with 3 frames the shown order is 0, 1, 2, 2, 1,
			// 0, 0, 1, because stepping to 3 or to -1 flips the direction and steps back.
			if (loopMode ==  VoxelEnums.AnimLoopMode.PingPong){
				currentFrame += animDirection;
				if (currentFrame == endFrame || currentFrame < 0) {
					animDirection =-animDirection;
					currentFrame += animDirection;
				}
			}
		}
		
		
	}
}
