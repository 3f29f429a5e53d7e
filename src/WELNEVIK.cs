/*
 * Runs a color-sequence memory game on XNA in which the game shows a run of colored pads and the
 * player repeats it with the A, B, X and Y buttons. All state is static, so the frame methods
 * (Update, Draw) and the static entry points that menu code calls (Start, SetHighscore, PlayMusic)
 * share one set of fields. Start must run before play: it fills the sequence queue and starts
 * loading an avatar, which AvatarLoaded finishes. Each frame, Update moves a Title/Menu/Play state
 * and a per-round sequence state forward, and Draw renders the board and avatar from that state.
 * At game over the score is merged into a ten-entry table and saved through Storage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WELNEVIK
{
	public class WELNEVIK : Game
	{
		#region Static Fields
		/// <summary>
		/// Set by AvatarLoaded and cleared by UnloadAvatar; Update and Draw touch the renderer only
		/// while this is true.
		/// </summary>
		private static bool avatar_loaded = false;
		/// <summary>
		/// Frame countdown for the celebrate pose: Update sets it to 120 in the Next state and
		/// lowers it by one each Play frame while the Celebrate mode is applied.
		/// </summary>
		private static int celebrate = 0;
		private static AvatarDescription avatarDescription;
		private static AvatarRenderer avatarRenderer;
		private static AvatarAnimation waveAnimation;
		private static AvatarAnimation celebrateAnimation;
		private static List<int> rightArmBones;
		/// <summary>
		/// Capacity 71 but starts empty; AvatarLoaded appends 71 identity matrices, and
		/// UpdateTransforms copies only up to Count, so an empty list copies nothing.
		/// </summary>
		private static List<Matrix> finalBoneTransforms = new List<Matrix>(71);
		/// <summary>
		/// Chooses how UpdateTransforms mixes the wave and celebrate bone sets.
		/// </summary>
		private static AnimationPlaybackMode animationPlaybackMode = AnimationPlaybackMode.All;
		private static Matrix world, view, projection;

		private static SpriteBatch batch;
		private static GraphicsDeviceManager graphics;
		public static Vector3 Scale;
		/// <summary>
		/// Becomes true once trial mode has been seen after frame 100 and has since ended; wastrial
		/// records the earlier trial sighting.
		/// </summary>
		private static bool switched;
		private static bool wastrial;

		private static bool initialized = false;

		private static Game game;
		private static Storage storage;
		private static GameMode cmode;
		private static GameState gstate;
		private static SequenceState sequence_state;
		private static PlayerIndex cindex;
		private static GamePadState pgstate;
		/// <summary>
		/// Frames a lit pad stays on, set by the Play* methods to 50 - GameSpeed*4; for example
		/// GameSpeed 5 gives 30 frames.
		/// </summary>
		private static int wait_color;
		/// <summary>
		/// Pause after the player finishes a round; held at 30 while any pad is lit, so the count
		/// starts only after the last light goes out.
		/// </summary>
		private static int wait_next;
		/// <summary>
		/// Frames to wait in the Start state before the Start button is accepted; 25 at launch and
		/// after a game over that cleared the queue.
		/// </summary>
		private static int wait_start;
		private static int wait_restart;
		private static int sound;
		private static int music;
		private static int gamespeed;
		/// <summary>
		/// Index of the next color the player must press; equal to the sequence length once the
		/// round is done.
		/// </summary>
		private static int cqueue;
		/// <summary>
		/// Color codes 0 blue, 1 yellow, 2 red, 3 green, matched to buttons X, Y, B and A.
		/// </summary>
		private static List<int> queue;
		private static int points;
		/// <summary>
		/// Level number shown on screen: 1 in the Start state, plus one for each round begun from
		/// Next.
		/// </summary>
		private static int glevel;
		private static string cname;
		private static Highscore[] high_random;
		private static Highscore[] high_constructive;
		/// <summary>
		/// Count of colors shown so far in the current demonstration.
		/// </summary>
		private static int clevel;
		/// <summary>
		/// Sequence length driver: Random mode plays level + 2 colors, Constructive mode plays
		/// level colors.
		/// </summary>
		private static int level;
		/// <summary>
		/// In Random mode this toggles on each Next, so level rises only every second round.
		/// </summary>
		private static bool next_level;
		/// <summary>
		/// Frame counter; blinking and demonstration timing use it through modulo checks.
		/// </summary>
		private static int ctime;
		private static bool show_start;
		private static bool show_restart;
		private static Point resolution;
		/// <summary>
		/// True once the game-over setup has run; cleared again when the game-over display ends.
		/// </summary>
		private static bool flashed;
		/// <summary>
		/// When true, Draw clears the screen to white.
		/// </summary>
		private static bool flashing;
		/// <summary>
		/// Frames left in the game-over display, 120 at its start.
		/// </summary>
		private static int wait_flash;

		private static Texture2D gfxtitle;
		private static Texture2D gfximpressum;
		private static Texture2D gfxstart;
		private static Texture2D gfxboard;
		private static Texture2D gfxboard_start;
		private static Texture2D gfxbuttons;
		private static Texture2D gfxrmode;
		private static Texture2D gfxcmode;
		private static Sound sfxmusic;
		/// <summary>
		/// Set through TitleMusicFadeOut; Update then lowers the title music by 0.016 per frame
		/// until it reaches 0.
		/// </summary>
		private static bool sfxfade;

		/// <summary>
		/// Lit state of each pad; Draw shows a highlighted sprite for each true flag.
		/// </summary>
		private static bool blue;
		private static bool yellow;
		private static bool red;
		private static bool green;

		private static SpriteFont fairline30;
		private static SpriteFont fairline45;
		private static SpriteFont fairline60;

		public static bool istitlesafe;
		public static Rectangle titlesafe;
		public static Texture2D gfxtitlesafe;
		#endregion

		#region Camera
		// Controls the behavior of the game's camera.
		private const float CameraRotateSpeed = 0.1f;
		private const float CameraZoomSpeed = 0.01f;
		private const float CameraMaxDistance = 10;
		private const float CameraMinDistance = 2;

		/// <summary>
		/// UpdateCamera clamps this to -90..90 and passes it to ToRadians, so the default of about
		/// -1.571 acts there as about -1.57 degrees.
		/// </summary>
		private float cameraArc = CameraDefaultArc;
		private const float CameraDefaultArc = -(float)(Math.PI / 2);

		private float cameraRotation = CameraDefaultRotation;
		private const float CameraDefaultRotation = -(float)(Math.PI / 2);

		/// <summary>
		/// UpdateCamera builds its look-at matrix before it overwrites this, so each frame uses the
		/// value set in the previous frame; the first call uses 5.
		/// </summary>
		private float cameraDistance = CameraDefaultDistance;
		private const float CameraDefaultDistance = 5;
		#endregion

		/// <summary>
		/// Stores the resolution statically, requests a back buffer of that size and starts on the
		/// title screen with the 25-frame start wait.
		/// </summary>
		public WELNEVIK(Point presolution)
		{
			resolution = presolution;
			gstate = GameState.Title;
			queue = new List<int>();
			wait_start = 25;
			graphics = new GraphicsDeviceManager(this);
			graphics.PreferredBackBufferWidth = resolution.X;
			graphics.PreferredBackBufferHeight = resolution.Y;
			graphics.PreferMultiSampling = true;
			// Runs when the device is created and forces the sample count to 4.
			graphics.PreparingDeviceSettings += (sender, e) => e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4;
			Content.RootDirectory = "Content";
		}

		/// <summary>
		/// Adds the menu and gamer services components; initialized lets the first Update compute
		/// Scale once the device exists.
		/// </summary>
		protected override void Initialize()
		{
			Components.Add(Menu.Create());
			Components.Add(new GamerServicesComponent(this));

			// WELNEVIK.Game returns the static field that Main assigns, so this call needs the
			// game to have been built through Main.
			Soundbox.Create(WELNEVIK.Game.Content);
			storage = new Storage();
			storage.SelectDevice();

			base.Initialize();
			initialized = true;
		}

		protected override void LoadContent()
		{
			// Create a new SpriteBatch, which can be used to draw textures.
			batch = new SpriteBatch(GraphicsDevice);

			gfxtitle = Content.Load<Texture2D>("images/title_menu");
			gfximpressum = Content.Load<Texture2D>("images/impressum");
			gfxstart = Content.Load<Texture2D>("images/start");
			gfxboard = Content.Load<Texture2D>("images/board");
			gfxboard_start = Content.Load<Texture2D>("images/board_start");
			gfxbuttons = Content.Load<Texture2D>("images/buttons");
			gfxrmode = Content.Load<Texture2D>("images/rmode");
			gfxcmode = Content.Load<Texture2D>("images/cmode");

			fairline30 = Content.Load<SpriteFont>("fonts/airline_30");
			fairline45 = Content.Load<SpriteFont>("fonts/airline_45");
			fairline60 = Content.Load<SpriteFont>("fonts/airline_60");

			// The title-safe area is read once, from the viewport current at load time.
			titlesafe = GraphicsDevice.Viewport.TitleSafeArea;
			gfxtitlesafe = WELNEVIK.Game.Content.Load<Texture2D>("images/pixel");
		}

		protected override void Update(GameTime time)
		{
			// After 100 frames, trial mode is tracked so that a purchase made during play can be
			// noticed as a switch from trial to full.
			if (ctime > 100)
			{
				if (Guide.IsTrialMode)
				{
					wastrial = true;
				}

				if (wastrial)
				{
					if (!Guide.IsTrialMode)
					{
						if (!switched)
						{
							switched = true;
						}
					}
				}
			}

			// Toggling every 20 frames makes the title prompt blink: 20 frames on, 20 off.
			if (ctime % 20 == 0)
			{
				show_start = !show_start;
			}

			// Wraps to 0 at int.MaxValue instead of overflowing.
			if (ctime < int.MaxValue)
			{
				ctime++;
			}
			else
			{
				ctime = 0;
			}

			// On the title, Start or A on any of the four controllers opens the menu, since no
			// player index is chosen yet; any avatar left loaded is released.
			if (gstate == GameState.Title)
			{
				if (START_ALL() || A_ALL())
				{
					Soundbox.Play("click");
					gstate = GameState.Menu;					
					Menu.ShowMainMenu();

					UnloadAvatar();
				}
			}

			// One-time scale: a 640-wide display gets (640/1920*2, Height/1080*2, 1), for example
			// (0.667, 0.889, 1) at 640x480; other widths draw the 1920x1080 layout unscaled.
			if (initialized)
			{
				if (GraphicsDevice.DisplayMode.Width == 640)
				{
					WELNEVIK.Scale = new Vector3(GraphicsDevice.DisplayMode.Width / 1920f * 2, GraphicsDevice.DisplayMode.Height / 1080f * 2, 1.0f);
				}
				else
				{
					WELNEVIK.Scale = Vector3.One;
				}
				initialized = false;
			}

			// Buttons act on release: this frame's state is compared with pgstate from the
			// previous frame. The else-if chain lets at most one of A, B, X and Y act per frame,
			// while Start and Back are checked on their own.
			GamePadState padstate = GamePad.GetState(cindex);

			if (padstate.Buttons.A == ButtonState.Released && pgstate.Buttons.A == ButtonState.Pressed)
			{
				A_PUSHED();
			}
			else if (padstate.Buttons.B == ButtonState.Released && pgstate.Buttons.B == ButtonState.Pressed)
			{
				B_PUSHED();
			}
			else if (padstate.Buttons.X == ButtonState.Released && pgstate.Buttons.X == ButtonState.Pressed)
			{
				X_PUSHED();
			}
			else if (padstate.Buttons.Y == ButtonState.Released && pgstate.Buttons.Y == ButtonState.Pressed)
			{
				Y_PUSHED();
			}

			if (padstate.Buttons.Start == ButtonState.Released && pgstate.Buttons.Start == ButtonState.Pressed)
			{
				START_PUSHED();
			}

			if (padstate.Buttons.Back == ButtonState.Released && pgstate.Buttons.Back == ButtonState.Pressed)
			{
				BACK_PUSHED();
			}

			// Stored after the checks so the next frame compares against this frame.
			pgstate = GamePad.GetState(cindex);

			// Round end: once cqueue reaches the sequence length (level + 2 in Random mode, for
			// example 3 at level 1), wait_next counts down, then the state moves to Next.
			if (GameState == GameState.Play)
			{
				if (GameMode == GameMode.Random)
				{
					if (cqueue == level + 2)
					{
						if (wait_next > 0)
						{
							wait_next--;
						}
						else
						{
							cqueue = 0;

							// In trial mode a Random game stops once the shown level reaches 7,
							// after the avatar is released.
							if (Guide.IsTrialMode)
							{
								if (glevel >= 7)
								{
									UnloadAvatar();
									Tools.Expired();
								}
							}

							sequence_state = SequenceState.Next;
						}
					}
				}
				else
				{
					if (cqueue == level)
					{
						if (wait_next > 0)
						{
							wait_next--;
						}
						else
						{
							cqueue = 0;

							// Constructive mode appends one random color to the kept queue, so the
							// next round replays the same run plus one; the level++ in Next keeps
							// level equal to the queue length.
							if (GameMode == GameMode.Constructive)
							{
								queue.Add(Tools.RandomBetween(0, 4));
							}

							sequence_state = SequenceState.Next;
						}
					}
				}
			}

			// While any pad is lit, wait_color counts down; at 0, or when nothing is lit, all pads
			// are switched off.
			if (GameState == GameState.Play)
			{
				if (Blue || Yellow || Red || Green)
				{
					if (wait_color > 0)
					{
						wait_color--;
						wait_next = 30;
					}
					else
					{
						ResetColors();
					}
				}
				else
				{
					ResetColors();
				}
			}

			// The sequence state machine pauses while the system guide is shown.
			if (!Guide.IsVisible)
			{
				if (GameState == GameState.Play)
				{
					switch (sequence_state)
					{
						// Counters are reset on every frame spent here; after wait_start runs out,
						// the prompt blinks and START is read as a held press, not a release.
						case SequenceState.Start:
							clevel = 0;
							glevel = 1;
							points = 0;

							if (wait_start == 0)
							{
								if (ctime % 20 == 0)
								{
									show_restart = !show_restart;
								}

								if (START())
								{
									sequence_state = SequenceState.Demonstrate;
									Soundbox.Play("click");
								}
							}
							else
							{
								wait_start--;
							}
							break;

						case SequenceState.Demonstrate:
							show_restart = false;

							// One color is shown every 65 - GameSpeed*4 frames; for example
							// GameSpeed 5 gives one every 45 frames.
							if (ctime % (65 - GameSpeed * 4) == 0)
							{
								// Random mode draws a new color at each step and records it, so
								// each round's sequence is new.
								if (GameMode == GameMode.Random)
								{
									if (clevel < level + 2)
									{
										int color = Tools.RandomBetween(0, 4);

										switch (color)
										{
											case 0:
												PlayBlue();
												break;

											case 1:
												PlayYellow();
												break;

											case 2:
												PlayRed();
												break;

											case 3:
												PlayGreen();
												break;
										}

										queue.Add(color);
										clevel++;
									}
									else
									{
										sequence_state = SequenceState.Imitate;
									}
								}
								else
								{
									// Constructive mode replays the stored queue in order.
									if (clevel < queue.Count)
									{
										switch (queue[clevel])
										{
											case 0:
												PlayBlue();
												break;

											case 1:
												PlayYellow();
												break;

											case 2:
												PlayRed();
												break;

											case 3:
												PlayGreen();
												break;
										}

										clevel++;
									}
									else
									{
										sequence_state = SequenceState.Imitate;
									}
								}
							}
							break;

						case SequenceState.Imitate:
							// The button handlers do the work in this state; clevel is reset so
							// the next demonstration starts from the first color.
							clevel = 0;
							show_restart = false;
							break;

						case SequenceState.Next:
							wait_restart = 0;

							if (wait_restart > 0)
							{
								wait_restart--;
							}
							else
							{
								if (ctime % 20 == 0)
								{
									show_restart = !show_restart;
								}

								// In Random mode the old sequence is dropped, and the next_level
								// toggle gives lengths 3, 3, 4, 4, 5... across rounds.
								if (START())
								{
									if (GameMode == GameMode.Random)
									{
										if (cqueue != 0 || queue.Count > 0)
										{
											cqueue = 0;
											queue.Clear();
										}

										if (next_level == false)
										{
											next_level = true;
										}
										else
										{
											next_level = false;
											level++;
										}
									}
									else
									{
										level++;
									}

									glevel++;
									sequence_state = SequenceState.Demonstrate;
								}
							}
							break;

						case SequenceState.Gameover:
							// Runs once per game over. It clears the queue and rearms the start
							// wait, then chooses the celebrate-plus-wave pose and "tada" for a new
							// high score, or the wave pose and "buzz" otherwise.
							if (flashed == false)
							{
								show_restart = false;

								ResetColors();

								if (cqueue != 0 || queue.Count > 0)
								{
									cqueue = 0;
									queue.Clear();
									wait_start = 25;
								}

								if (WELNEVIK.IsNewHighscore(GameMode, points))
								{
									SetAvatarAnimation(AnimationPlaybackMode.All);
									Soundbox.Play("tada");
								}
								else
								{
									SetAvatarAnimation(AnimationPlaybackMode.Wave);
									Soundbox.Play("buzz");
								}

								wait_flash = 120;
								flashed = true;
							}

							// For 120 frames a game over without a high score flashes: flashing
							// turns on at a frame divisible by 8 and off at one divisible by 5.
							if (wait_flash > 0)
							{
								wait_flash--;

								if (!WELNEVIK.IsNewHighscore(GameMode, points))
								{
									if (flashing)
									{
										if (ctime % 5 == 0)
										{
											flashing = false;
										}
									}
									else
									{
										if (ctime % 8 == 0)
										{
											flashing = true;
										}
									}
								}
							}
							else
							{
								// After the display, the score is stored and the high score menu
								// opens; flashed is reset for the next game over.
								flashed = false;
								flashing = false;

								UnloadAvatar();
								SetHighscore(GameMode, points);

								WELNEVIK.gstate = GameState.Menu;
								Menu.ShowHighscoreMenu();
							}
							break;
					}
				}
				else
				{
					show_restart = false;
				}
			}

			// When the volume reaches 0 or less it is pinned to 0 and the fade stops.
			if (sfxfade)
			{
				if (sfxmusic.Volume > 0.00f)
				{
					sfxmusic.Volume -= 0.016f;
				}
				else
				{
					sfxmusic.Volume = 0.00f;
					sfxfade = false;
				}
			}

			// Camera and animation update only while playing with an avatar ready; both animations
			// advance every frame so either can be blended in.
			if (WELNEVIK.gstate == GameState.Play && avatar_loaded)
			{
				UpdateCamera(time);

				// Pass in all the values that will be needed.
				avatarRenderer.World = world;
				avatarRenderer.View = view;
				avatarRenderer.Projection = projection;

				if (avatarRenderer.State == AvatarRendererState.Ready)
				{
					waveAnimation.Update(time.ElapsedGameTime, true);
					celebrateAnimation.Update(time.ElapsedGameTime, true);

					UpdateTransforms();
				}
			}

			// Outside game over, the celebrate countdown picks Celebrate, otherwise Wave; at a
			// game over with a new high score, the All mode set there is left in place.
			if (WELNEVIK.gstate == GameState.Play)
			{
				if (sequence_state != SequenceState.Gameover)
				{
					if (celebrate > 0)
					{
						SetAvatarAnimation(AnimationPlaybackMode.Celebrate);
						celebrate--;
					}
					else
					{
						SetAvatarAnimation(AnimationPlaybackMode.Wave);
					}
				}
				else if (!WELNEVIK.IsNewHighscore(GameMode, points))
				{
					SetAvatarAnimation(AnimationPlaybackMode.Wave);
				}
			}

			if (WELNEVIK.gstate == GameState.Play)
			{
				// While waiting in Next, celebrate is rearmed to 120 each time it reaches 0, so
				// the celebration repeats until the next round starts.
				if (sequence_state == SequenceState.Next)
				{
					if (celebrate == 0)
					{
						celebrate = 120;
					}
				}
			}
			
			base.Update(time);
		}

		private void UpdateCamera(GameTime gameTime)
		{
			// Clamp the camera parameters to acceptable values.
			cameraArc = MathHelper.Clamp(cameraArc, -90, 90);
			// The angles are used as degrees through ToRadians below.
			cameraDistance = MathHelper.Clamp(cameraDistance, CameraMinDistance, CameraMaxDistance);

			// Looks from (0, 0, distance) toward (0, 1, 0) with Y up.
			Matrix lookAt = Matrix.CreateLookAt(new Vector3(0, 0, cameraDistance), new Vector3(0, 1, 0), Vector3.Up);
			Matrix offset;

			// The offset translation moves the avatar to the side of the board; 640-wide displays
			// use their own distance and offset.
			if (GraphicsDevice.DisplayMode.Width == 640)
			{
				cameraDistance = 5.4f;
				offset = Matrix.CreateTranslation(new Vector3(1.85f, 0.42f, 0));
			}
			else
			{
				cameraDistance = CameraDefaultDistance;
				offset = Matrix.CreateTranslation(new Vector3(2.32f, 0.47f, 0));
			}

			// Order: yaw, then pitch, then the look-at, then the screen offset.
			view = Matrix.CreateRotationY(MathHelper.ToRadians(cameraRotation)) *
				Matrix.CreateRotationX(MathHelper.ToRadians(cameraArc)) *
				lookAt * offset;
		}

		protected override void Draw(GameTime time)
		{
			GraphicsDevice.Clear(Color.Black);
			// The scale matrix maps the 1920x1080 layout coordinates below onto the actual
			// display; Immediate mode submits each sprite as it is drawn.
			batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, null, Matrix.CreateScale(Scale));

			switch (GameState)
			{
				case GameState.Title:
					batch.Draw(gfxtitle, Vector2.Zero, Color.White);

					if (show_start)
					{
						batch.Draw(gfxstart, new Vector2(1195, 188), Color.White);
					}

					batch.Draw(gfximpressum, new Vector2(231, 505), Color.White);
					break;

				case GameState.Play:
					batch.Draw(gfxboard, Vector2.Zero, Color.White);

					if (show_restart)
					{
						batch.Draw(gfxboard_start, new Vector2(880, 430), Color.White);
					}

					if (blue)
					{
						// The button sheet holds 500x500 cells at x 0, 500, 1000 and 1500 for
						// blue, yellow, red and green.
						batch.Draw(gfxbuttons, new Vector2(482, 209), new Rectangle(0, 0, 500, 500), Color.White);
					}

					if (yellow)
					{
						batch.Draw(gfxbuttons, new Vector2(714, 24), new Rectangle(500, 0, 500, 500), Color.White);
					}

					if (red)
					{
						batch.Draw(gfxbuttons, new Vector2(943, 207), new Rectangle(1000, 0, 500, 500), Color.White);
					}

					if (green)
					{
						batch.Draw(gfxbuttons, new Vector2(713, 437), new Rectangle(1500, 0, 500, 500), Color.White);
					}

					// LEVEL
					batch.DrawString(FontAirline45, "LEVEL: ", new Vector2(215, 802), Color.White);
					// Numbers are right-aligned to x 795 by subtracting their measured width.
					batch.DrawString(FontAirline45, glevel.ToString(), new Vector2(795 - FontAirline45.MeasureString(glevel.ToString()).X, 802), Color.White);

					// SCORE
					batch.DrawString(FontAirline45, "POINTS: ", new Vector2(215, 892), Color.White);
					batch.DrawString(FontAirline45, points.ToString(), new Vector2(795 - FontAirline45.MeasureString(points.ToString()).X, 892), Color.White);

					// PLAYERNAME
					batch.DrawString(FontAirline45, cname, new Vector2(1297 - FontAirline45.MeasureString(cname).X * 0.5f, 892), Color.White);

					// CMODE
					if (GameMode == GameMode.Random)
					{
						batch.Draw(gfxrmode, new Vector2(97, 55), Color.White);
					}
					else
					{
						batch.Draw(gfxcmode, new Vector2(97, 55), Color.White);
					}

					if (flashing)
					{
						// With Immediate sorting the sprites above are already drawn, so this
						// clear leaves a white screen behind the avatar.
						GraphicsDevice.Clear(Color.White);
					}
					break;
			}

			if (WELNEVIK.gstate == GameState.Play && avatar_loaded)
			{
				// The face always takes the celebrate animation's expression, whatever body pose
				// is chosen.
				avatarRenderer.Draw(finalBoneTransforms, celebrateAnimation.Expression);
			}

			batch.End();
			base.Draw(time);
		}

		/// <summary>
		/// The All mode plays the celebrate pose for the body but takes the right-arm bones from
		/// the wave animation.
		/// </summary>
		private void UpdateTransforms()
		{
			// The loops copy by finalBoneTransforms.Count, so they need the 71 entries added by
			// AvatarLoaded; in All mode the right-arm bones are written last so they override the
			// celebrate pose.
			var celebrateBones = celebrateAnimation.BoneTransforms;
			var waveBones = waveAnimation.BoneTransforms;

			if (animationPlaybackMode == AnimationPlaybackMode.All)
			{
				for (int bone = 0; bone < finalBoneTransforms.Count; bone++)
				{
					finalBoneTransforms[bone] = celebrateBones[bone];
				}

				for (int bone = 0; bone < rightArmBones.Count; bone++)
				{
					finalBoneTransforms[rightArmBones[bone]] = waveBones[rightArmBones[bone]];
				}
			}
			else if (animationPlaybackMode == AnimationPlaybackMode.Celebrate)
			{
				for (int bone = 0; bone < finalBoneTransforms.Count; bone++)
				{
					finalBoneTransforms[bone] = celebrateBones[bone];
				}
			}
			else if (animationPlaybackMode == AnimationPlaybackMode.Wave)
			{
				for (int bone = 0; bone < finalBoneTransforms.Count; bone++)
				{
					finalBoneTransforms[bone] = waveBones[bone];
				}
			}
		}

		/// <summary>
		/// Collects a bone and its descendants from the parent-index table; the single forward pass
		/// picks up a child only if its parent's index is lower than its own.
		/// </summary>
		static List<int> FindInfluencedBones(AvatarBone avatarBone, ReadOnlyCollection<int> parentBones)
		{
			List<int> influencedBones = new List<int>();

			// Add the root bone of the influenced bone group
			influencedBones.Add((int)avatarBone);
			for (int bone = influencedBones[0] + 1; bone < parentBones.Count; bone++)
			{
				if (influencedBones.Contains(parentBones[bone]))
				{
					influencedBones.Add(bone);
				}
			}

			return influencedBones;
		}

		/// <summary>
		/// A is the green pad (code 3). A correct press adds 50 points and advances cqueue, a wrong
		/// one ends the game, and presses past the sequence length are ignored; the pad lights
		/// either way.
		/// </summary>
		private void A_PUSHED()
		{
			if (!Guide.IsVisible)
			{
				if (GameState == GameState.Play && sequence_state == SequenceState.Imitate)
				{
					if (GameMode == GameMode.Random)
					{
						if (cqueue < level + 2)
						{
							ResetColors();				
							PlayGreen();

							if (queue[cqueue] == 3)
							{
								cqueue++;
								points += 50;
							}
							else
							{
								sequence_state = SequenceState.Gameover;
							}
						}
					}
					else
					{
						if (cqueue < level)
						{
							ResetColors();
							PlayGreen();

							if (queue[cqueue] == 3)
							{
								cqueue++;
								points += 50;
							}
							else
							{
								sequence_state = SequenceState.Gameover;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// B is the red pad (code 2); scoring and game-over rules match A_PUSHED.
		/// </summary>
		private void B_PUSHED()
		{
			if (!Guide.IsVisible)
			{
				if (GameState == GameState.Play && sequence_state == SequenceState.Imitate)
				{
					if (GameMode == GameMode.Random)
					{
						if (cqueue < level + 2)
						{
							ResetColors();
							PlayRed();

							if (queue[cqueue] == 2)
							{
								cqueue++;
								points += 50;
							}
							else
							{
								sequence_state = SequenceState.Gameover;
							}
						}
					}
					else
					{
						if (cqueue < level)
						{
							ResetColors();
							PlayRed();

							if (queue[cqueue] == 2)
							{
								cqueue++;
								points += 50;
							}
							else
							{
								sequence_state = SequenceState.Gameover;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// X is the blue pad (code 0); same rules as A_PUSHED.
		/// </summary>
		private void X_PUSHED()
		{
			if (!Guide.IsVisible)
			{
				if (GameState == GameState.Play && sequence_state == SequenceState.Imitate)
				{
					if (GameMode == GameMode.Random)
					{
						if (cqueue < level + 2)
						{
							ResetColors();
							PlayBlue();

							if (queue[cqueue] == 0)
							{
								cqueue++;
								points += 50;
							}
							else
							{
								sequence_state = SequenceState.Gameover;
							}
						}
					}
					else
					{
						if (cqueue < level)
						{
							ResetColors();
							PlayBlue();

							if (queue[cqueue] == 0)
							{
								cqueue++;
								points += 50;
							}
							else
							{
								sequence_state = SequenceState.Gameover;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Y is the yellow pad (code 1); same rules as A_PUSHED.
		/// </summary>
		private void Y_PUSHED()
		{
			if (!Guide.IsVisible)
			{
				if (GameState == GameState.Play && sequence_state == SequenceState.Imitate)
				{
					if (GameMode == GameMode.Random)
					{
						if (cqueue < level + 2)
						{
							ResetColors();
							PlayYellow();

							if (queue[cqueue] == 1)
							{
								cqueue++;
								points += 50;
							}
							else
							{
								sequence_state = SequenceState.Gameover;
							}
						}
					}
					else
					{
						if (cqueue < level)
						{
							ResetColors();
							PlayYellow();

							if (queue[cqueue] == 1)
							{
								cqueue++;
								points += 50;
							}
							else
							{
								sequence_state = SequenceState.Gameover;
							}
						}
					}
				}
			}
		}

		private void START_PUSHED()
		{
		}

		private void BACK_PUSHED()
		{
		}

		#region BUTTONS
		/// <summary>
		/// These read the held state of the current player's pad at this moment, unlike the release
		/// detection in Update.
		/// </summary>
		private static bool A()
		{
			return GamePad.GetState(cindex).Buttons.A == ButtonState.Pressed;
		}

		private static bool B()
		{
			return GamePad.GetState(cindex).Buttons.B == ButtonState.Pressed;
		}

		private static bool X()
		{
			return GamePad.GetState(cindex).Buttons.X == ButtonState.Pressed;
		}

		private static bool Y()
		{
			return GamePad.GetState(cindex).Buttons.Y == ButtonState.Pressed;
		}

		private static bool START()
		{
			return GamePad.GetState(cindex).Buttons.Start == ButtonState.Pressed;
		}

		private static bool BACK()
		{
			return GamePad.GetState(cindex).Buttons.Back == ButtonState.Pressed;
		}

		/// <summary>
		/// Checks all four controller slots; used on the title before a player index is set.
		/// </summary>
		private static bool A_ALL()
		{
			return (GamePad.GetState(PlayerIndex.One).Buttons.A == ButtonState.Pressed ||
				GamePad.GetState(PlayerIndex.Two).Buttons.A == ButtonState.Pressed ||
				GamePad.GetState(PlayerIndex.Three).Buttons.A == ButtonState.Pressed ||
				GamePad.GetState(PlayerIndex.Four).Buttons.A == ButtonState.Pressed);
		}

		private static bool START_ALL()
		{
			return (GamePad.GetState(PlayerIndex.One).Buttons.Start == ButtonState.Pressed ||
				GamePad.GetState(PlayerIndex.Two).Buttons.Start == ButtonState.Pressed ||
				GamePad.GetState(PlayerIndex.Three).Buttons.Start == ButtonState.Pressed ||
				GamePad.GetState(PlayerIndex.Four).Buttons.Start == ButtonState.Pressed);
		}
		#endregion

		/// <summary>
		/// Called from menu code to begin a game. Random mode starts at level 1 with an empty
		/// queue, Constructive at level 3 with three random colors already queued.
		/// </summary>
		public static void Start(PlayerIndex index, GameMode mode)
		{
			cindex = index;
			cmode = mode;
			// A new game starts from an empty sequence and its own level steps, also after a round
			// that the trial prompt left.
			queue.Clear();
			next_level = false;

			if (cmode == GameMode.Random)
			{
				level = 1;
			}
			else
			{
				level = 3;

				for (int i = 0; i < 3; i++)
				{
					queue.Add(Tools.RandomBetween(0, 4));
				}
			}

			// CurrentPlayerIndex is the index stored just above.
			cname = GetPlayerName(CurrentPlayerIndex);

			WELNEVIK.gstate = GameState.Play;
			sequence_state = SequenceState.Start;

			// AVATAR

			if (!GetPlayerName(index).Equals("Guest"))
			{
				// A signed-in player's avatar is fetched asynchronously; until AvatarLoaded runs,
				// avatar_loaded stays false and no avatar is drawn.
				AvatarDescription.BeginGetFromGamer(Gamer.SignedInGamers[index], AvatarLoaded, null);
			}
			else
			{
				// A Guest gets a random avatar, and the callback is called directly with null.
				avatarDescription = AvatarDescription.CreateRandom();

				AvatarLoaded(null);
			}

			SetAvatarAnimation(AnimationPlaybackMode.Wave);
		}

		/// <summary>
		/// Returns the gamertag of the signed-in gamer at that index, or "Guest" when none matches.
		/// </summary>
		private static string GetPlayerName(PlayerIndex index)
		{
			foreach (SignedInGamer gamer in Gamer.SignedInGamers)
			{
				if (gamer.PlayerIndex == index)
				{
					return (gamer != null) ? gamer.Gamertag : "Guest";
				}
			}

			return "Guest";
		}

		/// <summary>
		/// A null result means avatarDescription was already set by the caller; otherwise the
		/// description is taken from the finished request.
		/// </summary>
		private static void AvatarLoaded(IAsyncResult result)
		{
			if (result != null)
			{
				avatarDescription = AvatarDescription.EndGetFromGamer(result);
			}

			avatarRenderer = new AvatarRenderer(avatarDescription);

			waveAnimation = new AvatarAnimation(AvatarAnimationPreset.Wave);
			celebrateAnimation = new AvatarAnimation(AvatarAnimationPreset.Celebrate);

			// The right collar and all bones below it form the arm that the All mode takes from
			// the wave animation.
			rightArmBones = FindInfluencedBones(AvatarBone.CollarRight, avatarRenderer.ParentBones);

			for (int bone = 0; bone < 71; bone++)
			{
				finalBoneTransforms.Add(Matrix.Identity);
			}

			// The avatar is turned half a turn about Y.
			world = Matrix.CreateRotationY(MathHelper.Pi);
			// Near plane 2 * 0.005 = 0.01, far plane 200.
			projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, graphics.GraphicsDevice.Viewport.AspectRatio, CameraMinDistance * 0.005f, 200);

			avatar_loaded = true;
		}

		private static void UnloadAvatar()
		{
			// The flag is cleared before disposing so Update and Draw stop using the renderer; the
			// empty list is refilled by the next AvatarLoaded.
			avatar_loaded = false;
			if (avatarRenderer != null)
			{
				avatarRenderer.Dispose();
			}
			finalBoneTransforms = new List<Matrix>(71);
		}

		/// <summary>
		/// Creates the title sound on first use and maps the 0..10 Music setting to volume, for
		/// example 7 to 0.7; if already playing, only the volume changes.
		/// </summary>
		public static void PlayMusic()
		{
			if (sfxmusic == null)
			{
				sfxmusic = Soundbox.CreateSound("title");
			}

			if (!sfxmusic.Playing)
			{
				sfxmusic.Volume = WELNEVIK.Music / 10f;
				sfxmusic.Play(true, (WELNEVIK.Music / 10f), 0.0f, 0.0f);
			}
			else
			{
				WELNEVIK.sfxmusic.Volume = WELNEVIK.Music / 10f;
			}
		}

		/// <summary>
		/// Uses the same tenths scale as PlayMusic and needs the sound to have been created there
		/// first.
		/// </summary>
		public static void SetMusicVolume(int volume)
		{
			sfxmusic.Volume = volume / 10f;
		}

		/// <summary>
		/// Lights the pad and sets its duration; Update then keeps wait_next at 30 until wait_color
		/// runs out.
		/// </summary>
		private void PlayBlue()
		{
			Blue = true;
			wait_color = 50 - (GameSpeed * 4);
			Soundbox.Play("G4");
		}

		private void PlayYellow()
		{
			Yellow = true;
			wait_color = 50 - (GameSpeed * 4);
			Soundbox.Play("E3");
		}

		private void PlayRed()
		{
			Red = true;
			wait_color = 50 - (GameSpeed * 4);
			Soundbox.Play("G3");
		}

		private void PlayGreen()
		{
			Green = true;
			wait_color = 50 - (GameSpeed * 4);
			Soundbox.Play("E4");
		}

		private void ResetColors()
		{
			blue = false;
			yellow = false;
			red = false;
			green = false;
		}

		/// <summary>
		/// Compares with the entry at index 0 of the mode's table; a tie counts as a new high
		/// score.
		/// </summary>
		public static bool IsNewHighscore(GameMode mode, int points)
		{
			return (mode == GameMode.Random) ? (points >= High_Random[0].points) : (points >= High_Constructive[0].points);
		}

		/// <summary>
		/// Scores of 0 or below are not recorded. The current ten entries plus the new one are
		/// sorted with HighscoreComparer, the first ten are kept, and settings and both tables are
		/// saved.
		/// </summary>
		public static void SetHighscore(GameMode mode, int points)
		{
			if (points > 0)
			{
				if (mode == GameMode.Random)
				{
					Highscore[] htemp = new Highscore[11];
					Array.Copy(High_Random, htemp, 10);
					htemp[10] = new Highscore(cname, points);
					Array.Sort(htemp, new HighscoreComparer());
					Array.Copy(htemp, High_Random, 10);
				}
				else
				{
					Highscore[] htemp = new Highscore[11];
					Array.Copy(High_Constructive, htemp, 10);
					htemp[10] = new Highscore(cname, points);
					Array.Sort(htemp, new HighscoreComparer());
					Array.Copy(htemp, High_Constructive, 10);
				}

				WELNEVIK.Storage.SaveGameData(Music, SoundFX, GameSpeed, High_Random, High_Constructive);
			}
		}

		private static void SetAvatarAnimation(AnimationPlaybackMode mode)
		{
			animationPlaybackMode = mode;
		}

		#region Properties
		/// <summary>
		/// Set in Main through the using statement that builds the game.
		/// </summary>
		public static Game Game
		{
			get
			{
				return game;
			}
		}

		public static Storage Storage
		{
			get
			{
				return storage;
			}
		}

		public static GameState GameState
		{
			get
			{
				return gstate;
			}
			set
			{
				gstate = value;
			}
		}

		public static GameMode GameMode
		{
			get
			{
				return cmode;
			}
			set
			{
				cmode = value;
			}
		}

		public static PlayerIndex CurrentPlayerIndex
		{
			get
			{
				return cindex;
			}
			set
			{
				cindex = value;
			}
		}

		public static int Music
		{
			get
			{
				return music;
			}
			set
			{
				music = value;
			}
		}

		public static Sound TitleMusic
		{
			get
			{
				return sfxmusic;
			}
		}

		/// <summary>
		/// Write-only; setting it true starts the per-frame fade in Update.
		/// </summary>
		public static bool TitleMusicFadeOut
		{
			set
			{
				sfxfade = value;
			}
		}

		public static int SoundFX
		{
			get
			{
				return sound;
			}
			set
			{
				sound = value;
			}
		}

		public static int GameSpeed
		{
			get
			{
				return gamespeed;
			}
			set
			{
				gamespeed = value;
			}
		}

		public static Highscore[] High_Random
		{
			get
			{
				return high_random;
			}
			set
			{
				high_random = value;
			}
		}

		public static Highscore[] High_Constructive
		{
			get
			{
				return high_constructive;
			}
			set
			{
				high_constructive = value;
			}
		}

		public static Point Resolution
		{
			get
			{
				return resolution;
			}
		}

		/// <summary>
		/// The frame counter, which wraps to 0 at int.MaxValue.
		/// </summary>
		public static int Gametime
		{
			get
			{
				return ctime;
			}
		}

		public static bool Blue
		{
			get
			{
				return blue;
			}
			set
			{
				blue = value;
			}
		}

		public static bool Yellow
		{
			get
			{
				return yellow;
			}
			set
			{
				yellow = value;
			}
		}

		public static bool Red
		{
			get
			{
				return red;
			}
			set
			{
				red = value;
			}
		}

		public static bool Green
		{
			get
			{
				return green;
			}
			set
			{
				green = value;
			}
		}

		public static SpriteFont FontAirline30
		{
			get
			{
				return fairline30;
			}
		}

		public static SpriteFont FontAirline45
		{
			get
			{
				return fairline45;
			}
		}

		public static SpriteFont FontAirline60
		{
			get
			{
				return fairline60;
			}
		}
		#endregion

		public static void SetDebugString(int index, string str)
		{
		}

		/// <summary>
		/// Forwards the current player's index to Tools.Purchase.
		/// </summary>
		public static void Purchase()
		{
			Tools.Purchase(cindex);
		}

		public static void Main(string[] args)
		{
			// Assigning the static game here makes WELNEVIK.Game usable during Initialize; Run
			// blocks until exit, after which the game is disposed.
			using (game = new WELNEVIK(new Point(1920, 1080)))
			{
				game.Run();
			}
		}
	}
}
