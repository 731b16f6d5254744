/*
 * Collects squares requested during a frame and draws them all as coloured line outlines in one GL
 * batch once the camera has rendered. Draw, DrawCross and DrawLight only queue a Square;
 * OnPostRender builds the shared line material on first use, emits every queued outline, and then
 * empties the queue. Each request is therefore drawn for one render only, so callers must ask
 * again every frame to keep a square visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class GLDrawer : MonoBehaviour {
	/// <summary>
	/// Squares queued since the last OnPostRender; they are drawn and discarded there.
	/// </summary>
	List<Square> _squares=new List<Square>();

	public Square Draw(Vector3 pos , float size , Color c){
		var m = new Square ( pos , size , c );
		_squares.Add(m);
		return m ;
	}
  
	public void DrawCross(Vector3 pos , float size , Color c){
		var sq = Draw ( pos , size , c );
		sq.Cross = true;
	}

	/// <summary>
	/// Queues a square at half the requested opacity, e.g. alpha 1.0 becomes 0.5.
	/// </summary>
	public void DrawLight(Vector3 pos , float size , Color c){
		var sq = Draw ( pos , size , c );
		sq.Color = new Color( sq.Color.r , sq.Color.g , sq.Color.b , sq.Color.a / 2 );
	}

	static public Material lineMaterial;
	
	static void CreateLineMaterial() {
		// Built once and then reused for every render; Unity's boolean test on the object also
		// treats a destroyed material as missing, so it is rebuilt.
		if (!lineMaterial) {
            // The inline shader blends by source alpha, writes no depth, culls nothing and takes
            // only vertex position and colour, so lines show through geometry and carry their own
            // colour.
            lineMaterial = new Material( "Shader \"Lines/Colored Blended\" {" + "SubShader { Pass { " + 
                    "    Blend SrcAlpha OneMinusSrcAlpha " + "    ZWrite Off Cull Off Fog { Mode Off } " +
                    "    BindChannels {" +
                    "      Bind \"vertex\", vertex Bind \"color\", color }" +
                    "} } }" );
	        // HideAndDontSave keeps the material and its shader out of the hierarchy and out of
	        // saved scenes.
	        lineMaterial.hideFlags = HideFlags.HideAndDontSave;
	        lineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
        }
	}

	void Vertex3(Vector3 v){
		GL.Vertex3 ( v.x , v.y , v.z );
	}

	void OnPostRender() {
        GL.PushMatrix();
        // set the current material
		CreateLineMaterial();
        lineMaterial.SetPass( 0 );
		// GL.LINES treats each pair of vertices as a separate segment, so the shared corner of two
		// edges is sent twice below.
		GL.Begin(GL.LINES);

		foreach(var square in _squares) {
			GL.Color (square.Color);
			
			Vertex3 (square.LL);
			Vertex3 (square.LR);

			Vertex3 (square.LR);
			Vertex3 (square.TR);

			Vertex3 (square.TR);
			Vertex3 (square.TL);
			
			Vertex3 (square.TL);
			Vertex3 (square.LL);

			// The cross adds both diagonals, LL to TR and TL to LR.
			if (square.Cross){
				Vertex3 (square.LL);
				Vertex3 (square.TR);
				
				Vertex3 (square.TL);
				Vertex3 (square.LR);
			}
		}
		
		GL.End();
		GL.PopMatrix();
		
		// Clearing after drawing makes each request last for exactly one render.
		_squares.Clear();
	}
	
    
  /// <summary>
  /// Draws a cube spanning -1 to 1 on every axis as six quads, then draws the same six faces again
  /// in a lighter, more transparent green.
  /// </summary>
  void drawCubeModel() {
      GL.Color( new Color(0.2f, 0.35f, 0.30f,0.75f));

      GL.Begin( GL.QUADS );

      // Front Face
      GL.Vertex3(-1.0f, -1.0f, 1.0f);
      GL.Vertex3(1.0f, -1.0f, 1.0f);
      GL.Vertex3(1.0f, 1.0f, 1.0f);
      GL.Vertex3(-1.0f, 1.0f, 1.0f);
      // Back Face
      GL.Vertex3(-1.0f, -1.0f, -1.0f);
      GL.Vertex3(-1.0f, 1.0f, -1.0f);
      GL.Vertex3(1.0f, 1.0f, -1.0f);
      GL.Vertex3(1.0f, -1.0f, -1.0f);
      // Top Face
      GL.Vertex3(-1.0f, 1.0f, -1.0f);
      GL.Vertex3(-1.0f, 1.0f, 1.0f);
      GL.Vertex3(1.0f, 1.0f, 1.0f);
      GL.Vertex3(1.0f, 1.0f, -1.0f);
      // Bottom Face
      GL.Vertex3(-1.0f, -1.0f, -1.0f);
      GL.Vertex3(1.0f, -1.0f, -1.0f);
      GL.Vertex3(1.0f, -1.0f, 1.0f);
      GL.Vertex3(-1.0f, -1.0f, 1.0f);
      // Right face
      GL.Vertex3(1.0f, -1.0f, -1.0f);
      GL.Vertex3(1.0f, 1.0f, -1.0f);
      GL.Vertex3(1.0f, 1.0f, 1.0f);
      GL.Vertex3(1.0f, -1.0f, 1.0f);

      // Left Face
      GL.Vertex3(-1.0f, -1.0f, -1.0f);
      GL.Vertex3(-1.0f, -1.0f, 1.0f);
      GL.Vertex3(-1.0f, 1.0f, 1.0f);
      GL.Vertex3(-1.0f, 1.0f, -1.0f);
      GL.End();

      GL.Color(new Color(0.2f, 0.65f, 0.30f,0.35f));
      GL.Begin( GL.QUADS );

      // Front Face
      GL.Vertex3(-1.0f, -1.0f, 1.0f);
      GL.Vertex3(1.0f, -1.0f, 1.0f);
      GL.Vertex3(1.0f, 1.0f, 1.0f);
      GL.Vertex3(-1.0f, 1.0f, 1.0f);
      // Back Face
      GL.Vertex3(-1.0f, -1.0f, -1.0f);
      GL.Vertex3(-1.0f, 1.0f, -1.0f);
      GL.Vertex3(1.0f, 1.0f, -1.0f);
      GL.Vertex3(1.0f, -1.0f, -1.0f);
      // Top Face
      GL.Vertex3(-1.0f, 1.0f, -1.0f);
      GL.Vertex3(-1.0f, 1.0f, 1.0f);
      GL.Vertex3(1.0f, 1.0f, 1.0f);
      GL.Vertex3(1.0f, 1.0f, -1.0f);
      // Bottom Face
      GL.Vertex3(-1.0f, -1.0f, -1.0f);
      GL.Vertex3(1.0f, -1.0f, -1.0f);
      GL.Vertex3(1.0f, -1.0f, 1.0f);
      GL.Vertex3(-1.0f, -1.0f, 1.0f);
      // Right face
      GL.Vertex3(1.0f, -1.0f, -1.0f);
      GL.Vertex3(1.0f, 1.0f, -1.0f);
      GL.Vertex3(1.0f, 1.0f, 1.0f);
      GL.Vertex3(1.0f, -1.0f, 1.0f);

      // Left Face
      GL.Vertex3(-1.0f, -1.0f, -1.0f);
      GL.Vertex3(-1.0f, -1.0f, 1.0f);
      GL.Vertex3(-1.0f, 1.0f, 1.0f);
      GL.Vertex3(-1.0f, 1.0f, -1.0f);
      GL.End();
}
	
	/// <summary>
	/// Square on the XY plane at the depth of its position; the corners are fixed when it is
	/// constructed.
	/// </summary>
	public class Square {
		public Vector3 Position ;
		public float Size ;
		public Color Color;
		public Vector3 LL , LR , TL , TR;
		public bool Cross ;
		
		public Square( Vector3 pos , float size , Color c){
			Position = pos ;
			Size = size ;
			Color = c ;
			// Corners lie half the size away from the centre, e.g. pos (0,0,5) with size 2 gives
			// LL (-1,-1,5) and TR (1,1,5).
			var h = size / 2;
			LL = new Vector3 ( pos.x -h , pos.y-h , pos.z );
			LR = new Vector3( pos.x+h , pos.y-h , pos.z );
			TL = new Vector3( pos.x-h , pos.y+h , pos.z );
			TR = new Vector3( pos.x+h , pos.y+h , pos.z );
		}
	}

}
