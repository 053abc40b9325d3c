using System.Collections.Generic;
using System.Linq;

namespace VoxelToolbox{
	/// <summary>
	/// The lowest and highest index along one axis; an empty map gives min 0 and max -1, so a loop
	/// from min to max walks nothing.
	/// </summary>
	public class Range{
		public int min;
		public int max = -1;
		public Range(IEnumerable<int> values){
			if(values.Any()) {
				this.min = values.Min();
				this.max = values.Max();
			}
		}
	}
	/// <summary>
	/// The box that the keys of a Hash3DMap span: column is x, row is y, depth is z.
	/// </summary>
	public class Hash3DRange{
		public Range column;
		public Range row;
		public Range depth;
	}
	/// <summary>
	/// Sparse map keyed by integer x, y, z. An absent key reads as default(T), and an absent key or
	/// a null value counts as null.
	/// </summary>
	public class Hash3DMap<T>{
		private Dictionary<Vector3i, T> map = new Dictionary<Vector3i, T>();
		public T this[int x, int y, int z]{
			get { return this.Get(new Vector3i(x, y, z)); }
			set { this.Set(new Vector3i(x, y, z), value); }
		}
		public Hash3DRange range{
			get {
				return new Hash3DRange{
					column = new Range(this.map.Keys.Select(k => k.x)),
					row = new Range(this.map.Keys.Select(k => k.y)),
					depth = new Range(this.map.Keys.Select(k => k.z))
				};
			}
		}
		public T Get(Vector3i p){
			T value;
			this.map.TryGetValue(p, out value);
			return value;
		}
		public void Set(Vector3i p, T value){
			this.map[p] = value;
		}
		public void Remove(Vector3i p){
			this.map.Remove(p);
		}
		public bool IsNull(Vector3i p){
			T value;
			return !this.map.TryGetValue(p, out value) || value == null;
		}
		public bool IsNull(int x, int y, int z){
			return this.IsNull(new Vector3i(x, y, z));
		}
		public bool IsNotNull(Vector3i p){
			return !this.IsNull(p);
		}
		public bool IsNotNull(int x, int y, int z){
			return !this.IsNull(x, y, z);
		}
		public T[] GetValuesAsArray(){
			return this.map.Values.ToArray();
		}
		public List<T> GetValuesAsList(){
			return this.map.Values.ToList();
		}
	}
}
