using System.Collections.Generic;
using System.Linq;

namespace VoxelToolbox{
	/// <summary>
	/// The box that the keys of a Hash2DMap span: column is x, row is y.
	/// </summary>
	public class Hash2DRange{
		public Range column;
		public Range row;
	}
	/// <summary>
	/// Sparse map keyed by integer x, y, the 2-D twin of Hash3DMap; an absent key is null.
	/// </summary>
	public class Hash2DMap<T>{
		private Dictionary<(int, int), T> map = new Dictionary<(int, int), T>();
		public T this[int x, int y]{
			get {
				T value;
				this.map.TryGetValue((x, y), out value);
				return value;
			}
			set { this.map[(x, y)] = value; }
		}
		public Hash2DRange range{
			get {
				return new Hash2DRange{
					column = new Range(this.map.Keys.Select(k => k.Item1)),
					row = new Range(this.map.Keys.Select(k => k.Item2))
				};
			}
		}
		public bool IsNotNull(int x, int y){
			return this.map.ContainsKey((x, y));
		}
	}
}
