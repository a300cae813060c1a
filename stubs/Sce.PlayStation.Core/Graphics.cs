// Stand-in for the PlayStation Mobile SDK: graphics calls are kept, no pixel is drawn.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Sce.PlayStation.Core.Graphics
{
    public enum VertexFormat { Float2, Float3 }
    public enum DrawMode { Triangles }
    public enum EnableMode { DepthTest, Blend }
    public enum TextureFilterMode { Nearest }
    public enum TextureWrapMode { ClampToEdge, Repeat }
    public enum BlendFuncMode { Add }
    public enum BlendFuncFactor { SrcAlpha, OneMinusSrcAlpha }

    public class FrameBuffer
    {
        internal FrameBuffer(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public class GraphicsContext
    {
        private static readonly double FramePeriod = 1.0 / 60;

        private readonly HashSet<EnableMode> m_enabled = new HashSet<EnableMode>();
        private readonly SortedSet<string> m_drawn = new SortedSet<string>(StringComparer.Ordinal);
        private string m_previousDrawn = "";
        private readonly Texture2D[] m_textures = new Texture2D[8];
        private readonly VertexBuffer[] m_vertexBuffers = new VertexBuffer[8];
        private readonly Stopwatch m_clock = Stopwatch.StartNew();
        private double m_nextFrame = -1;

        public GraphicsContext()
        {
            Screen = new FrameBuffer(960, 544);
        }

        public FrameBuffer Screen { get; }

        public void SetShaderProgram(ShaderProgram program)
        {
        }

        public void SetClearColor(float r, float g, float b, float a)
        {
        }

        public void Clear()
        {
        }

        public void SetBlendFunc(BlendFuncMode mode, BlendFuncFactor src, BlendFuncFactor dst)
        {
        }

        public void SetVertexBuffer(int index, VertexBuffer buffer) => m_vertexBuffers[index] = buffer;
        public void SetTexture(int index, Texture2D texture) => m_textures[index] = texture;
        public bool IsEnabled(EnableMode mode) => m_enabled.Contains(mode);
        public void Enable(EnableMode mode) => m_enabled.Add(mode);
        public void Disable(EnableMode mode) => m_enabled.Remove(mode);

        public void DrawArrays(DrawMode mode, int first, int count)
        {
            // Nothing is drawn, unlike the SDK: a non-empty draw only records the name of the
            // texture in slot 0.
            if (count > 0 && m_textures[0] != null)
            {
                m_drawn.Add(m_textures[0].Name);
            }
        }

        public void SwapBuffers()
        {
            // Prints the sorted names of this frame's textures only when the set differs from the
            // last frame, instead of presenting a frame.
            string drawn = string.Join(" ", m_drawn);
            if (drawn != m_previousDrawn)
            {
                Console.Out.WriteLine("screen: " + drawn);
                m_previousDrawn = drawn;
            }
            m_drawn.Clear();

            double now = m_clock.Elapsed.TotalSeconds;
            m_nextFrame = m_nextFrame < 0 ? now + FramePeriod : m_nextFrame + FramePeriod;
            if (m_nextFrame > now)
            {
                Thread.Sleep(TimeSpan.FromSeconds(m_nextFrame - now));
            }
            else if (now - m_nextFrame > FramePeriod)
            {
                m_nextFrame = now - FramePeriod;
            }
        }
    }

    public class ShaderProgram
    {
        public ShaderProgram(string fileName)
        {
        }

        public void SetUniformValue(int index, ref Matrix4 value)
        {
        }

        public void SetUniformValue(int index, ref Vector4 value)
        {
        }
    }

    public class Texture2D
    {
        public Texture2D(string fileName, bool mipmap)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException("Texture not found: " + fileName, fileName);
            }
            byte[] header = new byte[24];
            using (FileStream stream = File.OpenRead(fileName))
            {
                stream.ReadExactly(header);
            }
            // Only the PNG header's width and height are read, big-endian at bytes 16 and 20; no
            // pixels are loaded.
            Width = BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(16));
            Height = BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(20));
            Name = Path.GetFileName(fileName);
        }

        internal string Name { get; }

        public int Width { get; }
        public int Height { get; }

        public void SetFilter(TextureFilterMode mode)
        {
        }

        public void SetWrap(TextureWrapMode mode)
        {
        }

        public void Dispose()
        {
        }
    }

    public class VertexBuffer
    {
        private readonly Array[] m_streams;

        public VertexBuffer(int vertexCount, int indexCount, params VertexFormat[] formats)
        {
            IndexCount = indexCount;
            m_streams = new Array[formats.Length];
        }

        private ushort[] m_indices;

        public int IndexCount { get; }

        public void SetVertices(int stream, Array vertices) => m_streams[stream] = vertices;
        public void SetIndices(ushort[] indices) => m_indices = indices;

        public void Dispose()
        {
        }
    }
}
