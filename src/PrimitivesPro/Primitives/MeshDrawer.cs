using UnityEngine;

namespace PrimitivesPro.Primitives
{
		#region Enumerators
		public enum NormalsType {

			Vertex,//for spheres, cylinders etc  
			Face//for cubes, arrows etc.  

		}

		public enum PivotPosition {

			Botttom,
			Center,
			Top
		}
		#endregion
}
