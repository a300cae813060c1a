/*
 * Plays a frame sequence read from a text file. The constructor loads the frame rate, the loop
 * flag and the image IDs. update advances a timer by frame time, and CurrentImageId gives the
 * image for the current frame. Call rewind before start to play from the first frame; a
 * non-looping run stops on its last frame.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ActionCommander
{
    public class SpriteAnimation
    {
        private int[] m_frames;

        private float m_frameDuration;
        private bool m_looping;

        private float m_frameTimer;
        private int m_frameIndex;

        private bool m_running;

        public bool Running { get { return m_running; } }

        private int m_imageId = -1;

        /// <summary>
        /// The file holds one value per line: frames per second, a loop flag (1 means loop), the
        /// frame count, then that many image IDs. Example: 12 frames per second gives a frame
        /// duration of 1/12 ≈ 0.083 s.
        /// </summary>
        public SpriteAnimation(string name)
        {
            string fileName = "/Application/Resources/SpriteAnimations/" + name + ".txt";

            FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);

            string durationStr = sr.ReadLine();
            m_frameDuration = 1.0f / float.Parse(durationStr);

            string loopingStr = sr.ReadLine();
            m_looping = float.Parse(loopingStr) == 1.0f;

            string countStr = sr.ReadLine();
            int frameCount = int.Parse(countStr);

            List<int> frames = new List<int>();

            for (int i = 0; i < frameCount; i++)
            {
                string frameStr = sr.ReadLine();
                int imageIndex = int.Parse(frameStr);

                frames.Add(imageIndex);
            }

            m_frames = frames.ToArray();

            sr.Close();
        }

        public int CurrentImageId { get { return m_imageId; } }
        public int CurrentFrameIndex { get { return m_frameIndex; } }

        public void update(float deltaTime)
        {
            if (m_running)
            {
                m_frameTimer += deltaTime;

                // At most one frame advances per call. The leftover time carries over, so a long
                // frame catches up over later updates.
                if (m_frameTimer >= m_frameDuration)
                {
                    m_frameTimer -= m_frameDuration;
                    m_frameIndex++;

                    if (m_frameIndex == m_frames.Length)
                    {
                        if (m_looping)
                        {
                            m_frameIndex = 0;
                        }
                        else
                        {
                            // Steps back so a finished animation keeps showing its last image.
                            m_frameIndex--;

                            stop();
                        }
                    }

                    _updateImageId();
                }
            }
        }

        public void start()
        {
            // Resets the timer but not the frame index, so start alone resumes from where the
            // animation stopped.
            m_frameTimer = 0.0f;

            _updateImageId();

            m_running = true;
        }

        public void stop()
        {
            m_running = false;
        }

        public void rewind()
        {
            m_frameIndex = 0;
        }

        private void _updateImageId()
        {
            // -1 means no image, as for an animation with no frames.
            if (m_frameIndex < m_frames.Length)
            {
                m_imageId = m_frames[m_frameIndex];
            }
            else
            {
                m_imageId = -1;
            }
        }
    }
}
