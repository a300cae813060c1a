/*
 * Loads every sound listed in a text manifest, then plays effects and background music. playEffect
 * starts each effect silent, registers it, and returns a SoundSource handle. update, meant to run
 * every frame, sets each effect's real volume and disposes finished players. That volume combines
 * the sfx switch, a per-sound default, the mute flag and, for positional sources, distance to the
 * listener plus a map raycast toward the first player's camera. Music also starts silent, and
 * update raises it to 1 or 0 from MusicOn.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using df = Debug.DebugFlags;
using System.IO;
using Sce.PlayStation.Core.Audio;

namespace ActionCommander
{
	public class SoundManager
	{
		/// <summary>
		/// Handle returned by playEffect. Player becomes null once update, stopEffect or
		/// stopAllEffects disposes it.
		/// </summary>
		public class SoundSource
		{
			public SoundPlayer Player;
			public Vector2 Position;
			public float Volume = 1f;
			public bool PositionalAttenuation = false;
			public bool Muted = false;
		}
		
		private static SoundManager ms_instance;
		
		/// <summary>
		/// Between these distances, positional volume falls from full to zero.
		/// </summary>
		private static readonly float m_minFalloffDistance = 1f;
		private static readonly float m_maxFalloffDistance = 10f;
		
		/// <summary>
		/// Multiplier applied when the map ray reports an obstruction.
		/// </summary>
		private static readonly float m_obstructionAttenuation = 0.1f;
		
		private SortedList<string, Sound> m_sounds = new SortedList<string, Sound>();
		private List<SoundSource> m_soundSources = new List<SoundSource>();
		
		private bool m_sfxOn = true;
		private bool m_musicOn = true;
		
		private Bgm m_bgm;
		private BgmPlayer m_musicPlayer;
		
		/// <summary>
		/// Holds entries only for manifest lines with a parsable integer second field; 80 becomes
		/// 0.8.
		/// </summary>
		private SortedList<string, float> m_defaultSoundVolumes = new SortedList<string, float>();
		
		private Vector2 m_listenerPosition;

		
		public static SoundManager Instance
		{
			get { return ms_instance; }
		}

		public Vector2 ListenerPosition
		{
			get { return m_listenerPosition; }
			set { m_listenerPosition = value; }
		}

		public bool SfxOn
		{
			get { return m_sfxOn; }
			set { m_sfxOn = value; }
		}
		
		public bool MusicOn
		{
			get { return m_musicOn; }
			set { m_musicOn = value; }
		}
		
		
		public SoundManager()
		{
			ms_instance = this;
			
			string manifestPath = "/Application/Resources/Sounds/Sounds.txt";
			Stream manifestStream = new FileStream(manifestPath, FileMode.Open, FileAccess.Read);

			StreamReader reader = new StreamReader(manifestStream);
			while (!reader.EndOfStream)
			{
				string line = reader.ReadLine();
				// A line is a sound id optionally followed by a volume percent. The file name uses
				// the localized id, but the sound is stored under the raw id. A repeated id makes
				// SortedList.Add throw.
				string[] split = line.Split(' ');
				
				string name = split[0];
				
				Sound sound = new Sound("/Application/Resources/Sounds/" + LocaleManager.Instance.getStringById(name) + ".wav");
				m_sounds.Add(name, sound);

				if (split.Length >= 2)
				{
					int volume = 0;
					// If parsing fails, the sound keeps SoundSource's default volume of 1.
					if (int.TryParse(split[1], out volume))
					{
						float floatVolume = volume / 100.0f;
						m_defaultSoundVolumes.Add(name, floatVolume);
					}
				}
			}
			reader.Close();
		}

		public void update()
		{
			// Remove dead sounds
			List<SoundSource> soundsToRemove = new List<SoundSource>();
			
			// Keeps the music at full volume or silent to match MusicOn on every call.
			if (m_musicPlayer != null)
			{
				m_musicPlayer.Volume = m_musicOn ? 1 : 0;
			}
			
			foreach (SoundSource source in m_soundSources)
			{
				SoundPlayer player = source.Player;
				
				// If player has stopped playing sound
				if (player.Status == SoundStatus.Stopped)
				{
					player.Dispose();
					
					source.Player = null;
					
					// Removal waits until after the loop because the list cannot change during
					// foreach.
					soundsToRemove.Add(source);
				}
				else
				{
					float volume = m_sfxOn ? 1 : 0;
					
					// Attenuate the sound
					if (m_sfxOn && source.PositionalAttenuation == true)
					{
						float distanceSq = (source.Position - m_listenerPosition).LengthSquared();
						float distance = FMath.Sqrt(distanceSq);
					
						// Example: distance 5.5 gives falloff (5.5-1)/9 = 0.5 and volume
						// (10^0.5-1)/9 ≈ 0.24. At distance 1 or less the volume is 1; at 10 or
						// more it is 0.
						float falloff = (distance - m_minFalloffDistance) / (m_maxFalloffDistance - m_minFalloffDistance);
						falloff = FMath.Clamp(falloff, 0, 1);
						
						float exponent = 10;
						volume = (FMath.Pow(exponent, 1 - falloff) - 1) / (exponent - 1);
						
						PlayerController firstPlayer = (PlayerController)PlayerManager.Instance.getGameObjectByIndex(0);

						if (firstPlayer != null)
						{
							Vector2 targetDirection = firstPlayer.Camera.Position2D - source.Position;
							
							// The ray is cast only when the source lies within
							// m_maxFalloffDistance of the first player's camera.
							if (targetDirection.LengthSquared() <= m_maxFalloffDistance * m_maxFalloffDistance)
							{
								Ray2 targetRay = new Ray2(source.Position, targetDirection);
								
								if (MapController.Instance.castRay(targetRay))
								{
									volume *= m_obstructionAttenuation;
								}					
							}
						}
					}
					
					// Muted sources get 0. Non-positional sources get their own volume times 1 or
					// 0 from the sfx switch.
					player.Volume = source.Muted ? 0 : source.Volume * volume;
				}
			}
			
			foreach (SoundSource source in soundsToRemove)
			{
				m_soundSources.Remove(source);
			}
			
			soundsToRemove.Clear();
		}
		
		public void playMusic(string name, bool loop = true)
		{
			if (m_bgm != null)
			{
				// Stops and releases the current music before replacing it.
				stopMusic();
			}
			
			m_bgm = new Bgm("/Application/Resources/Music/" + name + ".mp3");
			m_musicPlayer = m_bgm.CreatePlayer();
			m_musicPlayer.Loop = loop;
			m_musicPlayer.Volume = 0;
			m_musicPlayer.Play();
		}
		
		public void stopMusic()
		{
			if (m_musicPlayer != null)
			{
				m_musicPlayer.Stop();
				m_musicPlayer.Dispose();
				m_musicPlayer = null;
			}
			
			if (m_bgm != null)
			{
				m_bgm.Dispose();
			}
		}
		
		public SoundSource playEffect(string name, bool looping = false, float rate = 1)
		{
			SoundSource soundSource = null;
			
			Sound sound;
			// An unknown name leaves sound null, so nothing is registered and null is returned.
			m_sounds.TryGetValue(name, out sound);
			
			if (sound != null)
			{
				SoundPlayer player = sound.CreatePlayer();
				player.Loop = looping;
				player.PlaybackRate = rate;
				player.Volume = 0;
				
				// An exception from Play is swallowed. The source is still registered, and update
				// disposes it once its status reads Stopped.
				try
				{
					player.Play();
				}
				catch
				{
					// Do nothing here
				}
				
				soundSource = new SoundSource();
				soundSource.Player = player;

				float defaultVolume = 0;
				if (m_defaultSoundVolumes.TryGetValue(name, out defaultVolume))
					soundSource.Volume = defaultVolume;
				
				m_soundSources.Add(soundSource);
			}
			
			return soundSource;
		}
		
		public void stopEffect(SoundSource source)
		{
			if (source != null)
			{
				SoundPlayer player = source.Player;
				
				if (player != null)
				{
					player.Stop();
					player.Dispose();
					
		            source.Player = null;
				}
				
				// Remove does nothing if update already dropped this source.
				m_soundSources.Remove(source);
			}
		}
		
		/// <summary>
		/// Only looping sources get the flag, and it takes effect on the next update.
		/// </summary>
		public void muteAllLoopingEffects()
		{
			foreach (SoundSource source in m_soundSources)
			{
				SoundPlayer player = source.Player;
				
				if (player != null)
				{
					if (player.Loop == true)
					{
						source.Muted = true;
					}
				}
			}
		}
		
		public void restoreAllLoopingEffects()
		{
			foreach (SoundSource source in m_soundSources)
			{
				SoundPlayer player = source.Player;
				
				if (player != null)
				{
					if (player.Loop == true)
					{
						source.Muted = false;
					}
				}
			}
		}
		
		public void stopAllEffects()
		{
			foreach (SoundSource source in m_soundSources)
			{
				SoundPlayer player = source.Player;
				
				if (player != null)
				{
					player.Stop();
					player.Dispose();
					
		            source.Player = null;
				}
			}
			
			// Handles held by callers keep a null Player afterwards, so stopEffect on them only
			// calls Remove.
			m_soundSources.Clear();
		}
	}
}
