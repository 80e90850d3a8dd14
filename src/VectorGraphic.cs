/*
 * Queues debug lines and rectangles and draws them with immediate-mode GL after the camera
 * renders. One-off jobs are cleared after each render, while permanent jobs are redrawn every
 * time. Start must run before Line or Rectangle is called, because it creates the job lists and
 * the material that OnPostRender binds with SetPass.
 */
using UnityEngine;
using System.Collections.Generic;

public class VectorLayer : MonoBehaviour 
{
	GameObject obj;
	Material mat;

	Vector3 offset;

	public bool disabled = false;

	List<VectorDrawing> jobs;
	List<VectorDrawing> permanentJobs;

	// Use this for initialization
	void Start () 
	{
		jobs = new List<VectorDrawing>();
		permanentJobs = new List<VectorDrawing>();

		obj = new GameObject("Debug");
		obj.transform.position = new Vector3(0,0,-9);

		MeshRenderer meshRenderer = obj.AddComponent<MeshRenderer>();
		meshRenderer.material = mat = new Material( Shader.Find("Sprites/Default"));

		// Added to every queued point. It starts at zero and is never changed here.
		offset = new Vector3(0,0);
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void OnPostRender() 
	{
		if ( disabled ) return;
		
		GL.PushMatrix();
		mat.SetPass(0);
		GL.LoadProjectionMatrix (Camera.main.projectionMatrix);

		foreach ( VectorDrawing job in jobs )
		{
			job.Draw();
		}

		foreach ( VectorDrawing job in permanentJobs )
		{
			job.Draw();
		}

		// Only the one-off list is cleared. Permanent jobs accumulate for the life of the layer.
		jobs.Clear();

		GL.PopMatrix();
	}

	public void Line( Vector3 a, Vector3 b, Color c, int width=1, bool permanent=false )
	{
		VectorLine line = new VectorLine( c, new Vector3[]{a+offset,b+offset}, width );

		if ( !permanent ) {
			jobs.Add( line );
		} else {
			permanentJobs.Add( line );
		}
	}

	public void Rectangle( Rect rect, Color c, int width=1, bool permanent=false )
	{
		// Five points close the outline back to its start, which gives four segments.
		VectorLine line = new VectorLine( c, new Vector3[]{
			new Vector3(rect.x, rect.y) + offset, 
			new Vector3(rect.x+rect.width, rect.y) + offset, 
			new Vector3(rect.x+rect.width, rect.y+rect.height) + offset,
			new Vector3(rect.x, rect.y+rect.height) + offset,
			new Vector3(rect.x, rect.y) + offset
		}, width );

		if ( !permanent ) {
			jobs.Add( line );
		} else {
			permanentJobs.Add( line );
		}

	}
}

public class VectorDrawing
{
	public Color c;

	public virtual void Draw()
	{
	}
}

public class VectorLine : VectorDrawing
{
	public int width;
	public Vector3[] p;

	public VectorLine( Color c, Vector3[] p, int width )
	{
		this.c = c;
		this.p = p;
		this.width = width;
	}

	public override void Draw()
	{
		GL.Color(c);

		// l is the segment count, so an array with a single point draws nothing.
		int l = p.Length-1;

		// A width of 1 draws thin GL lines, one vertex pair per segment. Larger widths draw one
		// quad per segment instead.
		if ( width == 1 )
		{
			GL.Begin(GL.LINES);

			for ( int i=0; i<l; i++ )
			{
				GL.Vertex(p[i]);
				GL.Vertex(p[i+1]);
			}
		}
		else 
		{
			GL.Begin(GL.QUADS);
			Vector3 pp;

			for ( int i=0; i<l; i++ )
			{
				// The offset pp is normalised and scaled to width. Each quad spans from -pp to +pp
				// around both ends, and b takes the start point's z.
				pp = new Vector3(p[i+1].y,p[i].x,p[i].z) - new Vector3(p[i].y,p[i+1].x,p[i].z);

				pp = pp.normalized * width;

				Vector3 a = new Vector3(p[i].x,p[i].y,p[i].z);
				Vector3 b = new Vector3(p[i+1].x,p[i+1].y,p[i].z);

				GL.Vertex(a - pp);
				GL.Vertex(a + pp);
				GL.Vertex(b + pp);
				GL.Vertex(b - pp);
			}
		} 

		GL.End();
	}
}
