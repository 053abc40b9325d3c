/*
 * Keeps a list of actors that callers reach by position or by name, with name lookups returning
 * the first match. Ids are list positions, so removing an actor shifts the id of every later actor
 * down by one.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VoxelToolbox {
	public class TVoxelActorsManager {
		
		private List<TVoxelActor> actors = new List<TVoxelActor>();
		
		public int Add (TVoxelActor actor){
			this.actors.Add(actor);
			// The id is the new last index, for example 0 for the first actor.
			return this.actors.Count - 1;
		}
		
		public TVoxelActor Find (string name){
			return actors.Find(act => act.name == name);
		}
		
		public TVoxelActor[] FindAll (string name){
			return actors.FindAll(act => act.name == name).ToArray();
		}

		public TVoxelActor Get (int id){
			// Out-of-range ids give null instead of throwing.
			return id >= 0 && id < actors.Count?actors[id]:null;
		}

		public int FindIndex (string name){
			return actors.FindIndex(act => act.name == name);
		}
		
		public void Remove (string name){
			// When no actor matches, Find gives null and the list is left as it was.
			actors.Remove(Find(name));
		}

		public void RemoveAndDestroy (string name){
			TVoxelActor a = Find(name);
			
			if (a != null){
				actors.Remove(a);
				// Destroy cannot run in edit mode, so the editor uses DestroyImmediate.
				if (Application.isEditor) {
					MonoBehaviour.DestroyImmediate(a.gameObject);
				}else{
					MonoBehaviour.Destroy(a.gameObject);
				}
			}
		}
		
		public void Remove (int id){
			if (id >= 0 && id < actors.Count){
				actors.Remove(actors[id]);
			}else{
				Debug.LogError("Actor index out of list range");
			}
		}
		
		public void RemoveAndDestroy (int id){
			if (id >= 0 && id < actors.Count){
				TVoxelActor a = actors[id];
				actors.Remove(a);
				if (Application.isEditor) {
					MonoBehaviour.DestroyImmediate(a.gameObject);
				}else{
					GameObject.Destroy(a.gameObject);
				}
			}else{
				Debug.LogError("Actor index out of list range");
			}
		}
		
		
		
	}
}
