/*
 * Holds a camera's position and yaw angle. Every setter rebuilds the view matrix, so ViewMatrix
 * always reflects the latest change.
 */
using Sce.PlayStation.Core;

namespace ActionCommander
{
	public class Camera
	{
		private Vector3 m_position;
		private float m_angle;
		
		Matrix4 m_viewMatrix;
		
		public Vector3 Position
		{
			get { return m_position; }
			set { m_position = value; _updateViewMatrix(); }
		}
		
		public Vector2 Position2D
		{
			// The 2D position is the ground plane: X maps to X and Y maps to Z, and height is left
			// unchanged.
			get { return new Vector2(m_position.X, m_position.Z); }
			set { m_position = new Vector3(value.X, m_position.Y, value.Y); _updateViewMatrix(); }
		}

	
		public float Angle
		{
			get { return m_angle; }
			set { m_angle = value; _updateViewMatrix(); }
		}
		
		public Matrix4 ViewMatrix
		{
			get { return m_viewMatrix; }
		}

		public Camera()
		{
			
		}
		
		private void _updateViewMatrix()
		{
			// Combines the negated angle and negated position to invert the camera transform.
			// Until a setter runs, m_viewMatrix keeps its default value.
			m_viewMatrix = Matrix4.RotationY(-m_angle) * Matrix4.Translation(-m_position);
		}
	}
}
