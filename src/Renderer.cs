using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace ActionCommander
{
	/// <summary>
	/// Owns the graphics context and the one shader program. Uniform 0 is the full transform,
	/// 1 the texture coordinate scale and offset, 2 the tint and 3 the fog colour with the fog
	/// rate in w (0 for no fog).
	/// </summary>
	public class Renderer
	{
		private static readonly string m_shaderFileName = "/Application/shaders/Simple.cgx";
		private static readonly float m_fieldOfView = FMath.PI / 3.0f;
		private static readonly float m_nearPlane = 0.05f;
		private static readonly float m_farPlane = 100.0f;
		private static readonly int m_levelsPerWorld = 6;

		/// <summary>
		/// The fog of each world, the fourth the thickest.
		/// </summary>
		private static readonly Vector3[] m_fogColors = new Vector3[]
		{
			new Vector3(0.0f, 0.0f, 0.0f),
			new Vector3(0.1f, 0.1f, 0.2f),
			new Vector3(0.2f, 0.1f, 0.1f),
			new Vector3(0.1f, 0.2f, 0.1f)
		};
		private static readonly float[] m_fogRanges = new float[] { 8.0f, 7.0f, 6.0f, 5.0f };

		private static Renderer ms_instance;

		private GraphicsContext m_graphics;
		private ShaderProgram m_shader;
		private VertexBuffer m_quadVertexBuffer;
		private Matrix4 m_projectionMatrix;
		private Camera m_camera;
		private Vector4 m_color = Vector4.One;
		private Vector3 m_fogColor = Vector3.Zero;
		private float m_fogRange = 6.0f;

		public static Renderer Instance
		{
			get { return ms_instance; }
		}

		public GraphicsContext Graphics { get { return m_graphics; } }
		public ShaderProgram Shader { get { return m_shader; } }
		public int DisplayWidth { get { return m_graphics.Screen.Width; } }
		public int DisplayHeight { get { return m_graphics.Screen.Height; } }
		public Camera Camera { get { return m_camera; } set { m_camera = value; } }
		public Vector4 Color { get { return m_color; } set { m_color = value; } }
		public Vector3 FogColor { set { m_fogColor = value; } }
		public float FogRange { set { m_fogRange = value; } }

		public bool FogOn
		{
			set
			{
				Vector4 fog = new Vector4(m_fogColor.X, m_fogColor.Y, m_fogColor.Z, value ? 1.0f / m_fogRange : 0.0f);
				m_shader.SetUniformValue(3, ref fog);
			}
		}

		/// <summary>
		/// Places the next draw in the world, seen from the camera.
		/// </summary>
		public Matrix4 WorldMatrix
		{
			set
			{
				Matrix4 transform = m_projectionMatrix * m_camera.ViewMatrix * value;
				m_shader.SetUniformValue(0, ref transform);
			}
		}

		public Vector4 UVTransform
		{
			set { m_shader.SetUniformValue(1, ref value); }
		}

		public Renderer()
		{
			ms_instance = this;

			m_graphics = new GraphicsContext();
			m_shader = new ShaderProgram(m_shaderFileName);
			m_projectionMatrix = Matrix4.Perspective(m_fieldOfView, DisplayWidth / (float)DisplayHeight, m_nearPlane, m_farPlane);

			// A unit quad from -1 to 1 facing +Z, texture origin at the top left.
			m_quadVertexBuffer = new VertexBuffer(4, 6, VertexFormat.Float3, VertexFormat.Float2);
			m_quadVertexBuffer.SetVertices(0, new Vector3[] { new Vector3(1, 1, 0), new Vector3(-1, 1, 0), new Vector3(1, -1, 0), new Vector3(-1, -1, 0) });
			m_quadVertexBuffer.SetVertices(1, new Vector2[] { new Vector2(1, 0), new Vector2(0, 0), new Vector2(1, 1), new Vector2(0, 1) });
			m_quadVertexBuffer.SetIndices(new ushort[] { 0, 1, 2, 1, 3, 2 });
		}

		public void setFogFromDefinition(int level)
		{
			int world = level / m_levelsPerWorld;
			m_fogColor = m_fogColors[world];
			m_fogRange = m_fogRanges[world];
		}

		/// <summary>
		/// Draws the unit quad with the current transform and texture coordinates.
		/// </summary>
		public void drawQuad(Texture2D texture)
		{
			m_graphics.SetVertexBuffer(0, m_quadVertexBuffer);
			m_graphics.SetTexture(0, texture);
			m_graphics.DrawArrays(DrawMode.Triangles, 0, m_quadVertexBuffer.IndexCount);
		}

		public void beginRendering()
		{
			m_graphics.SetShaderProgram(m_shader);
			m_graphics.SetClearColor(m_fogColor.X, m_fogColor.Y, m_fogColor.Z, 1.0f);
			m_graphics.Clear();
			m_graphics.Enable(EnableMode.Blend);
			m_graphics.SetBlendFunc(BlendFuncMode.Add, BlendFuncFactor.SrcAlpha, BlendFuncFactor.OneMinusSrcAlpha);
			m_graphics.Enable(EnableMode.DepthTest);

			Vector4 tint = m_color;
			m_shader.SetUniformValue(2, ref tint);
		}

		public void endRendering()
		{
			m_graphics.SwapBuffers();
		}
	}
}
