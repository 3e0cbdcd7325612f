/*
 * Runs one level of play. Each Update reads keys to move the sun and spend powers, advances every
 * agent in Level.Agents (trucks, meteors, tornadoes, explosions, beams, night), lets the tower
 * charge and drain the sun, spawns trucks and decides victory or defeat. Draw then paints those
 * same agents, the tower and the lower status bar. Two clocks run side by side: per-frame movement
 * scaled by elapsedSeconds, and a 0.2 s tick that steps animation counters and the tower's charge
 * and collapse stages. Initialize must run before Update or Draw, because it sets Level, TowerX
 * and the sun's starting state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Auxiliary;

namespace GodWhoIsHated
{
	public class InGamePhase : GodGamePhase
	{
		public Texture2D BackgroundImage;
		public int Width;
		/// <summary>
		/// Left edge of the tower sprite in pixels, computed in Initialize so the tower image is
		/// centred on the level's percentage position.
		/// </summary>
		public int TowerX;

		/// <summary>
		/// Due time of the next 0.2 s tick. It is pushed forward after each tick, and reset when
		/// the tower starts charging or collapsing so their first stage lasts a full tick.
		/// </summary>
		public DateTime NextTickWhen = DateTime.Now;
		private Random rgen = new Random();
		/// <summary>
		/// Count of 0.2 s ticks. It drives the idle tower and clock animations, and
		/// TowerFireModeStartedOn copies it when a shot begins.
		/// </summary>
		public int AnimationTick;
		/// <summary>
		/// The first random truck check happens 5 s after this phase object is created.
		/// </summary>
		public DateTime NextRandomTruckGenerationAt = DateTime.Now.AddSeconds(5);
		/// <summary>
		/// -1 means idle, 0 to 2 are the charging frames advanced once per tick (0.6 s in all), and
		/// 3 means firing until TowerDamageToDeal is used up.
		/// </summary>
		private int TowerFireMode = -1;
		private int TowerFireModeStartedOn;
		/// <summary>
		/// Rate and remaining total of the current shot, in the same units as GodHP, where 1.0 is
		/// full health.
		/// </summary>
		private float TowerFireDmgPerSecond;
		private float TowerDamageToDeal;
		/// <summary>
		/// Fraction of the screen width moved per second. At a width of 1280 this is about 282
		/// px/s.
		/// </summary>
		public float GodSpeed = 0.22f;
		public int TRUCKWIDTH = 112;
		public int TRUCKHEIGHT = 82;
		public DateTime NextMeteorFireOn = DateTime.Now;
		private const double BASIC_COOLDOWN = 0.9f; // cca 1 second
		/// <summary>
		/// -1 until time runs out, then 0 to 8 stepped per tick. 8 is the final ruin frame and arms
		/// the win transition.
		/// </summary>
		public int TowerDestroyMode = -1;
		/// <summary>
		/// Time after which the win or loss screen may start. It is set when either outcome begins.
		/// </summary>
		public DateTime EndGameWhen = DateTime.Now;
		public Level Level;
		/// <summary>
		/// Once true, player input is ignored and the sun is no longer drawn, while the timer and
		/// agents keep running.
		/// </summary>
		public bool IsDefeat;
		public int TORNADOWIDTH = 256;
		public int TORNADOHEIGHT = 256;

		public InGamePhase() : base(GamePhaseID.InGame)
		{
		}

		/// <summary>
		/// Loads the current level, places the tower, and puts the sun directly above it at full
		/// health. Power amounts carry over, but their cooldowns are cleared.
		/// </summary>
		public override void Initialize(Game g)
		{
			GodWhoIsHatedGame game = (GodWhoIsHatedGame)g;
			game.PlayAndRepeatMusic(game.songStand);

			game.CurrentLevel = game.GetLevelById(game.CurrentLevelID);

			this.Width = Root.ScreenWidth;
			// Example: a width of 1280, a percentage of 0.5 and a 250 px tower image give 640 -
			// 125 = 515.
			this.TowerX = (int)(this.Width * game.CurrentLevel.TowerPercentagePosition - game.imgTowerCharge1.Width / 2);

			this.Level = game.CurrentLevel;
			this.Level.GodX = this.TowerX;
			this.Level.GodHP = 1.0f;
			this.BackgroundImage = game.CurrentLevel.Background;
			// Clearing every cooldown makes each power usable on the first frame.
			foreach (KeyValuePair<PowerID, Power> power in game.Player.Powers)
				power.Value.CoolsDownWhen = DateTime.Now;

			base.Initialize(game);
		}


		public override void Update(Game g, float elapsedSeconds)
		{
			GodWhoIsHatedGame game = (GodWhoIsHatedGame)g;

			// The 0.2 s tick. It runs at most once per frame, so slow frames never step the
			// counters twice.
			if (this.NextTickWhen < DateTime.Now)
			{
				this.AnimationTick++;
				// Both counters stop at their last stage, 3 and 8, and only move once something
				// has set them to 0.
				if (this.TowerFireMode >= 0 && this.TowerFireMode < 3)
					this.TowerFireMode++;
				if (this.TowerDestroyMode >= 0 && this.TowerDestroyMode < 8)
					this.TowerDestroyMode++;

				// Iterating backwards lets agents be removed without skipping the next one.
				// ExplosionPhase rises for every agent, but only explosions read it.
				for (var i = this.Level.Agents.Count - 1; i >= 0; i--)
				{
					var a = this.Level.Agents[i];
					a.ExplosionPhase++;

					// A plain blast starts at phase 0 and is removed when it reaches 5, after
					// about 1 s. A truck wreck with a texture is removed at 13, after about 2.6 s.
					if (a.Type == AgentType.Explosion && a.ExplosionTexture == null && a.ExplosionPhase > 4)
					{
						this.Level.Agents.Remove(a);
					}
					if (a.Type == AgentType.Explosion && a.ExplosionTexture != null && a.ExplosionPhase > 12)
					{
						this.Level.Agents.Remove(a);
					}
				}

				this.NextTickWhen = DateTime.Now.AddSeconds(0.2);
			}

			// Layout: a 200 px lower bar at the bottom, with the playing field above it. Draw
			// rebuilds the same rectangles.
			var screenrec = new Rectangle(0, 0, Root.ScreenWidth, Root.ScreenHeight);
			var gamerec = new Rectangle(0, 0, screenrec.Width, screenrec.Height - 200);
			var lowerbarrec = new Rectangle(0, gamerec.Bottom, screenrec.Width, 200);

			// y souřadnice, ve které má bůh létat
			var godY = lowerbarrec.Y - game.imgTowerPhase1.Height - 180;

			// All player input is gated here; time, tower fire and agents still update after a
			// defeat.
			if (!this.IsDefeat)
			{
				// InTransition is set together with the door animation, so the end-of-game checks
				// below won't start a second transition.
				if (Root.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.Escape))
				{
					this.InTransition = true;
					this.ActivateDoorsClose(GamePhaseID.MainMenu);
				}

				// The bound is checked before the step, so GodX can end slightly below 0 by one
				// frame's movement.
				if (Root.Keyboard_NewState.IsKeyDown(Keys.Left) && this.Level.GodX > 0)
					this.Level.GodX -= this.GodSpeed * this.Width * elapsedSeconds;

				// 150 is the sun's drawn width, so this keeps the whole sun on screen.
				if (Root.Keyboard_NewState.IsKeyDown(Keys.Right) && this.Level.GodX + 150 < this.Width)
					this.Level.GodX += this.GodSpeed * this.Width * elapsedSeconds;

				// F1 sets every power amount to 9999 and gold to 999999.
				if (Root.WasKeyPressed(Microsoft.Xna.Framework.Input.Keys.F1))
				{
					foreach (KeyValuePair<PowerID, Power> power in game.Player.Powers)
						power.Value.Amount = 9999;
					game.Player.Gold = 999999;
				}

				// Holding Up fires one meteor per BASIC_COOLDOWN. The +50 offset centres the 50 px
				// meteor under the 150 px sun.
				if (Root.Keyboard_NewState.IsKeyDown(Keys.Up) && this.NextMeteorFireOn < DateTime.Now)
				{
					this.NextMeteorFireOn = DateTime.Now.AddSeconds(BASIC_COOLDOWN);

					FireMeteor(this.Level.GodX + 50, godY + 70);
				}

				// Every power needs its key held, its cooldown passed and an amount above 0. Using
				// it spends one and starts the cooldown, so holding the key repeats the power.
				if (Root.Keyboard_NewState.IsKeyDown(Keys.Q) && game.Player.Powers[PowerID.LightningBolt].CoolsDownWhen < DateTime.Now && game.Player.Powers[PowerID.LightningBolt].Amount > 0)
				{
					var p = game.Player.Powers[PowerID.LightningBolt];
					p.Amount--;

					p.CoolsDownWhen = DateTime.Now.AddSeconds(1);

					// The strike strip is 200 px wide, starting 25 px left of the sun, so it
					// overhangs the 150 px sun by 25 px on each side. It reaches from just below
					// the sun to the bottom of the field.
					var xl = (int)this.Level.GodX - 25;
					var width = 200;
					var yl = godY + 125;
					var height = gamerec.Height - yl;
					var agent = new Agent(AgentType.LightningBolt, new Vector2(xl, yl), width, height, Vector2.Zero);
					agent.EndsOn = DateTime.Now.AddSeconds(1);
					this.Level.Agents.Add(agent);

					var targets = new List<Vector2>();

					game.PlaySound(game.sndThunder, false);

					// Any number of trucks overlapping the strip are destroyed at once, and their
					// centres are collected.
					for (var i = this.Level.Agents.Count - 1; i >= 0; i--)
					{
						var truck = this.Level.Agents[i];
						if (truck.Type == AgentType.Truck)
						{
							if (Rectangle.Intersect(new Rectangle((int)truck.Position.X, (int)truck.Position.Y, truck.Width, truck.Height), 
								new Rectangle(xl, yl, width, height)) != Rectangle.Empty)
							{
								KillTruck(game, truck);

								targets.Add(new Vector2(truck.Position.X + truck.Width / 2,
									truck.Position.Y + truck.Height / 2));
							}
						}
					}

					// Fills the bolt agent with the jagged line segments that DrawLightningBolt
					// paints.
					GenerateBoltParts(agent, targets);
				}

				if (Root.Keyboard_NewState.IsKeyDown(Keys.T) && game.Player.Powers[PowerID.Night].CoolsDownWhen < DateTime.Now && game.Player.Powers[PowerID.Night].Amount > 0)
				{
					game.PlaySound(game.sndTransform, false);
					var p = game.Player.Powers[PowerID.Night];
					p.Amount--;

					p.CoolsDownWhen = DateTime.Now.AddSeconds(2);

					// The night covers the whole field. While any Night agent exists, the agent
					// loop destroys each truck it processes.
					var totalwidth = screenrec.Width;
					var totalheight = gamerec.Height;
					var agent = new Agent(AgentType.Night, Vector2.Zero, totalwidth, totalheight, Vector2.Zero);
					// The night lives 0.01 s longer than the power's cooldown.
					agent.EndsOn = DateTime.Now.AddSeconds(2.01);
					this.Level.Agents.Add(agent);

				}

				if (Root.Keyboard_NewState.IsKeyDown(Keys.R) && game.Player.Powers[PowerID.Tornado].CoolsDownWhen < DateTime.Now && game.Player.Powers[PowerID.Tornado].Amount > 0)
				{
					var p = game.Player.Powers[PowerID.Tornado];
					p.Amount--;

					// One looping wind sound is shared by all tornadoes. It starts only if not
					// already playing and is stopped when the last tornado leaves.
					if (game.seiWind == null || game.seiWind.State != SoundState.Playing)
						game.seiWind = game.PlaySound(game.sndWind, true);

					p.CoolsDownWhen = DateTime.Now.AddSeconds(BASIC_COOLDOWN);

					// The tornado starts fully off the left edge, resting on the ground. Its speed
					// (1, 0) is scaled by the width, so it crosses one screen width per second.
					var xl = -this.TORNADOWIDTH;
					var width = this.TORNADOWIDTH;
					var yl = lowerbarrec.Y - this.TORNADOHEIGHT;
					var height = this.TORNADOHEIGHT;


					var agent = new Agent(AgentType.Tornado, new Vector2(xl, yl), width, height, new Vector2(1, 0));
					this.Level.Agents.Add(agent);
				}

				if (Root.Keyboard_NewState.IsKeyDown(Keys.E) && game.Player.Powers[PowerID.MeteorStorm].CoolsDownWhen < DateTime.Now && game.Player.Powers[PowerID.MeteorStorm].Amount > 0)
				{
					var p = game.Player.Powers[PowerID.MeteorStorm];
					p.Amount--;

					p.CoolsDownWhen = DateTime.Now.AddSeconds(BASIC_COOLDOWN);

					// 15 meteors get x from 0 to width - 51 and y from -449 to -150. At 600 px/s
					// their landings are spread over about half a second.
					for (var i = 0; i < 15; i++)
					{
						var x = rgen.Next(0, screenrec.Width - 50);
						FireMeteor(x, -150 - rgen.Next(0, 300));
					}
				}

				if (Root.Keyboard_NewState.IsKeyDown(Keys.W) && game.Player.Powers[PowerID.RayOfLight].CoolsDownWhen < DateTime.Now && game.Player.Powers[PowerID.RayOfLight].Amount > 0)
				{
					var p = game.Player.Powers[PowerID.RayOfLight];
					p.Amount--;

					game.PlaySound(game.sndLaser, false);
					
					p.CoolsDownWhen = DateTime.Now.AddSeconds(0.5);

					// Targeting takes the mean horizontal distance from each truck centre to the
					// sun centre (GodX + 75) and adds a 60 px margin. Trucks within that threshold
					// are hit. Example: distances 100 and 500 give a mean of 300 and a threshold
					// of 360, so only the first is hit. With any trucks present, the nearest one
					// is always hit.
					var liveTrucksCount = 0;
					var sumOfDiffs = 0f;

					foreach (var truck in this.Level.Agents)
					{
						if (truck.Type == AgentType.Truck)
						{
							var diffx = Math.Abs(truck.Position.X + truck.Width / 2 - this.Level.GodX - 75);
							sumOfDiffs += diffx;
							liveTrucksCount++;
						}
					}

					var averageDiffX = sumOfDiffs / liveTrucksCount + 60;

					for (var i = this.Level.Agents.Count - 1; i >= 0; i--)
					{
						var truck = this.Level.Agents[i];
						if (truck.Type == AgentType.Truck)
						{
							var diffx = Math.Abs(truck.Position.X + truck.Width / 2 - this.Level.GodX - 75);

							if (diffx <= averageDiffX)
							{
								// Each hit adds a 0.5 s ray tied to the wreck KillTruck returns,
								// so the beam follows the wreck if it flies.
								var explosion = this.KillTruck(game, truck);
								var ap = new Agent(AgentType.RayOfLight, truck.Position + new Vector2(truck.Width / 2, truck.Height / 2), 0, 0, Vector2.Zero);
								ap.EndsOn = DateTime.Now.AddSeconds(0.5);
								ap.TargetAgent = explosion;

								this.Level.Agents.Add(ap);
							}
						}
					}
				}
			}

			// SecondsRemaining keeps falling below 0, so fractionOfTimePassed grows past 1 after
			// the limit.
			this.Level.SecondsRemaining -= elapsedSeconds;
			var fractionOfTimePassed = 1f - game.CurrentLevel.SecondsRemaining / game.CurrentLevel.TimeLimit;

			// The shot rate is half of the tower power when firing began, so a shot lasts about 2
			// s. Example: TowerPower 0.4 gives 0.2 per second, taken equally from TowerPower and
			// GodHP. The last step is clamped to the remainder, and the mode returns to -1 on the
			// frame after the remainder reaches 0.
			if (this.TowerFireMode == 3)
			{
				var will2deal = this.TowerFireDmgPerSecond * elapsedSeconds;
				if (will2deal > TowerDamageToDeal)
					will2deal = TowerDamageToDeal;

				if (this.TowerDamageToDeal >= will2deal && this.TowerDamageToDeal > 0)
				{
					this.TowerDamageToDeal -= will2deal;
					this.Level.TowerPower -= will2deal;
					this.Level.GodHP -= will2deal;
				}
				else
				{
					this.TowerFireMode = -1; // thanks God!
				}
			}

			// The main per-frame pass over agents, iterated backwards for the same removal reason
			// as the tick loop.
			for (var i = this.Level.Agents.Count - 1; i >= 0; i--)
			{
				var agent = this.Level.Agents[i];

				// Beams, night and lightning live only until EndsOn.
				if (agent.Type == AgentType.RayOfLight || agent.Type == AgentType.Night || agent.Type == AgentType.LightningBolt)
				{
					if (agent.EndsOn < DateTime.Now)
						this.Level.Agents.Remove(agent);
				}

				if (agent.Type == AgentType.Explosion)
				{
					// Wrecks lifted by a tornado rise at 400 px/s and are removed once fully above
					// the top edge.
					if (agent.Flying)
					{
						agent.Position += (new Vector2(0, -400) * elapsedSeconds);
						if (agent.Position.Y + agent.Height < 0)
						{
							this.Level.Agents.Remove(agent);
							continue;
						}
					}
				}

				if (agent.Type == AgentType.Truck)
				{
					// A lifted truck rises and, once off the top, is destroyed through KillTruck,
					// which pays gold and leaves a flying wreck. The continue skips ground
					// movement and the tower check.
					if (agent.Flying)
					{
						agent.Position += (new Vector2(0, -400) * elapsedSeconds);
						if (agent.Position.Y + agent.Height < 0)
						{
							this.KillTruck(game, agent);
						}
						continue;
					}

					// Truck speed is a fraction of the screen width per second. Example:
					// TruckSpeed 0.1 at a width of 1280 gives 128 px/s.
					agent.Position += (agent.Speed * elapsedSeconds * this.Width);

					// je celá mimo věž?
					if ((agent.Speed.X > 0 && agent.Position.X > this.TowerX)
						||
						(agent.Speed.X < 0 && agent.Position.X + agent.Width < this.TowerX + game.imgTowerPhase1.Width))
					{
						// A truck from the left arrives once its left edge passes TowerX; one from
						// the right arrives once its right edge is left of the tower's right edge.
						// It vanishes and adds TruckStrength to TowerPower.
						this.Level.Agents.Remove(agent);
						this.Level.TowerPower += this.Level.TruckStrength;
						continue;
					}

					// Any Night agent present, whatever its position, destroys the truck.
					var sunTooClose = false;
					foreach (var a in this.Level.Agents)
						if (a.Type == AgentType.Night)
							sunTooClose = true;

					if (sunTooClose)
					{
						this.KillTruck(game, agent);
					}
				}

				// The tornado lifts at most one grounded truck or wreck per frame.
				if (agent.Type == AgentType.Tornado)
				{
					agent.Position += (agent.Speed * elapsedSeconds * this.Width);

					// A tornado lifts at most one truck or wreck per frame because the loop breaks
					// after the first hit. Plain explosions and what already flies are ignored.
					for (var j = this.Level.Agents.Count - 1; j >= 0; j--)
					{
						var truck = this.Level.Agents[j];
						if (!truck.Flying && (truck.Type == AgentType.Truck || (truck.Type == AgentType.Explosion && truck.ExplosionTexture != null)))
						{
							if (Rectangle.Intersect(
								new Rectangle((int)agent.Position.X, (int)agent.Position.Y, agent.Width, agent.Height),
								new Rectangle((int)truck.Position.X, (int)truck.Position.Y, truck.Width, truck.Height)
								) != Rectangle.Empty)
							{
								truck.Flying = true;
								break;
							}
						}
					}

					// Leaving the right edge removes the tornado. The wind sound stops only when
					// no other tornado remains.
					if (agent.Position.X >= gamerec.Width)
					{
						this.Level.Agents.Remove(agent);

						var find = false;
						foreach (var a in this.Level.Agents)
							if (a.Type == AgentType.Tornado)
								find = true;

						if (!find && game.seiWind != null)
						{
							game.seiWind.Stop();
							game.seiWind = null;
						}
					}
				}

				// Meteor speed is in pixels per second and is not scaled by the width.
				if (agent.Type == AgentType.Meteor)
				{
					agent.Position += (agent.Speed * elapsedSeconds);

					// The first overlapping truck takes the hit. A grounded truck also gets a
					// ground blast under the meteor, in addition to the wreck KillTruck leaves.
					for (var j = this.Level.Agents.Count - 1; j >= 0; j--)
					{
						var truck = this.Level.Agents[j];
						if (truck.Type == AgentType.Truck)
						{
							if (Rectangle.Intersect(
								new Rectangle((int) agent.Position.X, (int) agent.Position.Y, agent.Width, agent.Height),
								new Rectangle((int) truck.Position.X, (int) truck.Position.Y, truck.Width, truck.Height)
								) != Rectangle.Empty)
							{
								this.Level.Agents.Remove(agent);
								if (!truck.Flying)
									this.CauseExplosion(agent.Position.X + 25, null, -1000);
								this.KillTruck(game, truck);
								break;
							}
						}
					}

					// Reaching the top of the lower bar counts as hitting the ground.
					if (agent.Position.Y + agent.Height >= lowerbarrec.Y)
					{
						// spadnul na zem
						this.Level.Agents.Remove(agent);
						this.CauseExplosion(agent.Position.X + 25, null, -1000);
					}
				}
			}

			// Victory starts once, when time runs out and no defeat has happened. The collapse
			// stages begin at the next tick, and the end screen waits at least 3 s.
			if (this.Level.SecondsRemaining <= 0 && this.TowerDestroyMode == -1 && !this.IsDefeat)
			{
				this.TowerDestroyMode = 0;
				this.NextTickWhen = DateTime.Now.AddSeconds(0.2);
				this.EndGameWhen = DateTime.Now.AddSeconds(3);

				// Only finishing the highest unlocked level unlocks a new one, so replaying
				// earlier levels changes nothing.
				if (game.CurrentLevelID == game.Player.MaximumLevelAccessible)
					game.Player.MaximumLevelAccessible++;

				if (game.CurrentLevelID == 4)
					game.Player.Gold += 80000;

				game.PlaySound(game.sndFanfares, false);

				// The profile is saved after the unlock and the gold bonus are applied.
				game.SaveProfile(7);
			}

			// Výpočet, jestli bůh upadl

			if (this.Level.GodHP <= 0 && !this.IsDefeat && this.TowerDestroyMode == -1)
			{
				// bůh upadl!
				this.IsDefeat = true;
				// Defeat is checked only while no collapse has begun, so losing all HP during the
				// collapse still ends in a win.
				this.EndGameWhen = DateTime.Now.AddSeconds(2);

				game.PlaySound(game.sndDramaticEnd, false);
			}

			// Each end transition starts once its delay has passed. InTransition stops it from
			// being triggered again on later frames.
			if (this.IsDefeat && this.EndGameWhen < DateTime.Now && !this.InTransition)
			{
				this.InTransition = true;
				this.ActivateDoorsClose(GamePhaseID.YouLost);
			}
			// Winning needs the collapse to reach stage 8 (about 1.6 s) and the 3 s delay to pass.
			if (this.TowerDestroyMode == 8 && this.EndGameWhen < DateTime.Now && !this.InTransition)
			{
				this.InTransition = true;
				this.ActivateDoorsClose(GamePhaseID.YouWon);
			}

			// A shot is wanted when tower power reaches the sun's HP, or at the scheduled points
			// of 30% and 60% of the time. FireNumber counts the scheduled shots used up. An
			// earlier power-triggered shot also sets it, so it can use up a scheduled slot: a
			// power shot at 40% sets FireNumber to 1, and the next scheduled shot comes at 60%.
			if ( this.Level.TowerPower >= this.Level.GodHP 
			|| (fractionOfTimePassed >= 0.3f && this.Level.FireNumber < 1)
			|| (fractionOfTimePassed >= 0.6f && this.Level.FireNumber < 2))
			{
				if (this.TowerFireMode == -1)
				{
					this.Level.FireNumber = 1;
					if (fractionOfTimePassed >= 0.6f) this.Level.FireNumber = 2;

					// A scheduled shot with tower power of 0.01 or less is used up without firing.
					// Otherwise, the whole current TowerPower becomes this shot's damage.
					if (this.Level.TowerPower >= this.Level.GodHP || this.Level.TowerPower > 0.01f)
					{
						this.TowerFireModeStartedOn = this.AnimationTick;
						this.TowerFireMode = 0;
						this.TowerDamageToDeal = this.Level.TowerPower;
						this.TowerFireDmgPerSecond = this.Level.TowerPower / 2;

						game.PlaySound(game.sndLaserLong, false);

						// Resetting the tick clock gives each charging frame a full 0.2 s.
						this.NextTickWhen = DateTime.Now.AddSeconds(0.2);
					}
				}
			}
			

			// Every 0.1 s, a truck spawns with chance TruckNumberGenerationRate/10. Example: a
			// rate of 2 gives 0.2 per check, about two trucks per second. Any rate of 10 or more
			// spawns a truck on every check.
			if (this.NextRandomTruckGenerationAt < DateTime.Now)
			{
				this.NextRandomTruckGenerationAt = DateTime.Now.AddSeconds(0.1f);
				var f = rgen.NextDouble();
				if (f < (this.Level.TruckNumberGenerationRate / 10f))
				{
					// The side is a coin flip. The truck starts just off that edge with its bottom
					// on the lower bar, heading toward the other side.
					var fromLeft = rgen.Next(0, 2) == 0;

					if (fromLeft)
						this.Level.Agents.Add(
							new Agent(AgentType.Truck,
								new Vector2(-this.TRUCKWIDTH, Root.ScreenHeight - 200 - this.TRUCKHEIGHT),
								this.TRUCKWIDTH, this.TRUCKHEIGHT,
								new Vector2(this.Level.TruckSpeed, 0)
							));
					else
						this.Level.Agents.Add(
							new Agent(AgentType.Truck,
								new Vector2(Root.ScreenWidth, Root.ScreenHeight - 200 - this.TRUCKHEIGHT),
								this.TRUCKWIDTH, this.TRUCKHEIGHT,
								new Vector2(-this.Level.TruckSpeed, 0)
							));
				}
			}

			base.Update(game, elapsedSeconds);
		}

		/// <summary>
		/// Builds 10 connected segments down from the top centre of the strip. Each joint drops a
		/// random amount around height/10 (±10, clamped to the bottom) and swings 5 to width/3 - 1
		/// px left or right of the centre line. Example: a height of 400 gives drops of 30 to 49
		/// px. At each joint there is an 80% chance of 1 to 3 side branches, 30 to 99 px sideways
		/// and up to 14 px down. All parts are blue and 8 px wide.
		/// </summary>
		private void GenerateBoltParts(Agent bolt, List<Vector2> targets)
		{
			var totalr = new Rectangle((int) bolt.Position.X, (int) bolt.Position.Y, bolt.Width, bolt.Height);

			var n = 10;

			var prevy = totalr.Y;
			var prevx = totalr.X + totalr.Width / 2;
			for (var i = 0; i < n; i++)
			{
				var dw = rgen.Next(totalr.Height / n - 10, totalr.Height / n + 10);
				var y = prevy + dw;
				if (y > totalr.Bottom)
					y = totalr.Bottom;

				var x = rgen.Next(5, bolt.Width / 3) * (rgen.Next(0, 2) == 0 ? 1 : - 1) + totalr.X + totalr.Width / 2;

				bolt.BoltParts.Add(new BoltPart(new Vector2(prevx, prevy), new Vector2(x, y), Color.Blue, 8));

				if (rgen.Next(0, 10) < 8)
				{
					var count = rgen.Next(1, 4);

					for (var j = 0; j < count; j++)
					{
						var xj = x + rgen.Next(30, 100) * (rgen.Next(0, 2) == 0 ? 1 : -1);
						var yj = y + rgen.Next(0, 15);

						bolt.BoltParts.Add(new BoltPart(new Vector2(x, y), new Vector2(xj, yj), Color.Blue, 8));
					}
				}

				prevx = x;
				prevy = y;
			}
		}

		/// <summary>
		/// Removes the truck, pays TruckGold, and leaves a wreck sprite facing the truck's
		/// direction at the truck's current height. A lifted truck's wreck keeps flying. The impact
		/// sound plays only below y = 100, so wrecks made high up stay silent. The wreck is
		/// returned so the ray can aim at it.
		/// </summary>
		private Agent KillTruck(GodWhoIsHatedGame game, Agent t)
		{
			this.Level.Agents.Remove(t);
			game.Player.Gold += this.Level.TruckGold;
			var explosion = this.CauseExplosion(t.Position.X + t.Width / 2, t.Speed.X > 0 ? game.imgTruckFromLeftBroke : game.imgTruckFromRightBroke, t.Position.Y);
			if (t.Flying)
				explosion.Flying = true;

			if (t.Position.Y > 100)
				game.PlaySound(game.sndImpact, false);

			return explosion;
		}

		/// <summary>
		/// Without a texture, this makes a 50×50 animated blast centred on xmiddle, with its bottom
		/// on the lower bar, plays the blast sound and ignores posY. With a texture, the agent
		/// takes the texture's size and sits on the ground unless posY is anything other than the
		/// -1000 sentinel; no sound is played. Either way the agent is added and returned.
		/// </summary>
		private Agent CauseExplosion(float xmiddle, Texture2D specialTexture = null, float posY = -1000)
		{
			if (specialTexture == null)
			{
				GodWhoIsHatedGame.Main.PlaySound(GodWhoIsHatedGame.Main.sndVybuch, false);

				var exp = new Agent(AgentType.Explosion,
						new Vector2(xmiddle - 25, Root.ScreenHeight - 200 - 50),
						50, 50, Vector2.Zero);
				this.Level.Agents.Add(exp);
				return exp;
			}
			else
			{
				var exp = new Agent(AgentType.Explosion,
						new Vector2(xmiddle - specialTexture.Width / 2, Root.ScreenHeight - 200 - specialTexture.Height),
						specialTexture.Width, specialTexture.Height, Vector2.Zero);
				exp.ExplosionTexture = specialTexture;
				if (posY != -1000)
					exp.Position = new Vector2(exp.Position.X, posY);
				this.Level.Agents.Add(exp);
				return exp;
			}
			
		}

		/// <summary>
		/// Meteors are 50×50 and fall at 600 px/s.
		/// </summary>
		private void FireMeteor(float x, int y)
		{
			var a = new Agent(AgentType.Meteor, new Vector2(x, y), 50, 50, new Vector2(0, 600));
			this.Level.Agents.Add(a);
		}

		/// <summary>
		/// Paints back to front: background, ground agents, tower, lightning and tornadoes, sun,
		/// night overlay, end banners, then the lower bar and its HUD.
		/// </summary>
		public override void Draw(SpriteBatch sb, Game g, float elapsedSeconds)
		{
			GodWhoIsHatedGame game = (GodWhoIsHatedGame)g;

			var screenrec = new Rectangle(0, 0, Root.ScreenWidth, Root.ScreenHeight);
			var gamerec = new Rectangle(0, 0, screenrec.Width, screenrec.Height - 200);
			var lowerbarrec = new Rectangle(0, gamerec.Bottom, screenrec.Width, 200);

			sb.Draw(this.BackgroundImage, gamerec, Color.White);

			// y souřadnice, ve které má bůh létat
			var godY = lowerbarrec.Y - game.imgTowerPhase1.Height - 180;

			foreach (var a in this.Level.Agents)
			{
				if (a.Type == AgentType.Truck)
				{
					if (a.Speed.X > 0)
					{
						sb.Draw(game.imgTruckFromLeft, a.Position, Color.White);
					}
					else
					{
						sb.Draw(game.imgTruckFromRight, a.Position, Color.White);
					}
				}

				if (a.Type == AgentType.RayOfLight)
				{
					// The beam runs from the sun centre (+75 on the 150 px sun) to the wreck's
					// centre, tracking the wreck while it moves.
					var from = new Vector2(Level.GodX + 75, godY + 75);
					var to = a.Position;
					if (a.TargetAgent != null)
						to = new Vector2(a.TargetAgent.Position.X + a.TargetAgent.Width / 2, a.TargetAgent.Position.Y + a.TargetAgent.Height / 2);

					Primitives.DrawLine(from, to, Color.Violet, 10);
				}

				if (a.Type == AgentType.Meteor)
				{
					sb.Draw(game.imgMeteor, a.Position, Color.White);
				}

				if (a.Type == AgentType.Explosion)
				{
					if (a.ExplosionTexture != null)
					{
						sb.Draw(a.ExplosionTexture, a.Position, Color.White);
					}
					else
					{
						var rec = new Rectangle((int)a.Position.X, (int)a.Position.Y, a.Width, a.Height);
						var tick = a.ExplosionPhase;
						
						Primitives.DrawAnimated(rec, tick, 
							game.imgExplosion1, game.imgExplosion2, game.imgExplosion3, game.imgExplosion2, game.imgExplosion1);
					}
				}
				
			}

			// While firing, a red beam joins the sun centre to a point on the tower.
			if (this.TowerFireMode == 3)
			{
				Primitives.DrawLine(new Vector2(Level.GodX + 75, godY + 75), new Vector2(TowerX + 125, lowerbarrec.Y - game.imgTowerCharge1.Height + 62), Color.Red, 10);
			}

			// Tower picture priority: collapse stages, final ruin, idle, charging, firing. The
			// collapse list names each death image twice, matching the eight stages 0 to 7.
			if (this.TowerDestroyMode >= 0 && this.TowerDestroyMode < 8)
			{
				var bigtowerrec = new Rectangle(TowerX, lowerbarrec.Y - game.imgTowerCharge1.Height, 
					game.imgTowerCharge1.Width, game.imgTowerCharge1.Height);
				var tick = this.TowerDestroyMode;

				Primitives.DrawAnimated(bigtowerrec, tick,
					game.imgTowerDeath1, game.imgTowerDeath1, game.imgTowerDeath2, game.imgTowerDeath2, 
					game.imgTowerDeath3, game.imgTowerDeath3, game.imgTowerDeath4, game.imgTowerDeath4);
			}
			else
			if (this.TowerDestroyMode == 8)
			{
				var bigtowerrec = new Rectangle(TowerX, lowerbarrec.Y - game.imgTowerCharge1.Height,
					game.imgTowerCharge1.Width, game.imgTowerCharge1.Height);
				var tick = this.TowerDestroyMode;

				Primitives.DrawAnimated(bigtowerrec, tick,
					game.imgTowerDeath4);
			}
			else
			if (this.TowerFireMode == -1)
			{
				var bigtowerrec = new Rectangle(TowerX, lowerbarrec.Y - game.imgTowerCharge1.Height, 
					game.imgTowerCharge1.Width, game.imgTowerCharge1.Height);
				var tick = this.AnimationTick;

				// The idle sequence 1-2-3-4-3-2 makes the tower pulse back and forth instead of
				// jumping from frame 4 to frame 1.
				Primitives.DrawAnimated(bigtowerrec, tick,
					game.imgTowerPhase1, game.imgTowerPhase2, game.imgTowerPhase3, game.imgTowerPhase4, 
					game.imgTowerPhase3, game.imgTowerPhase2);
			}
			else
			if (this.TowerFireMode >= 0 && this.TowerFireMode < 3)
			{
				var bigtowerrec = new Rectangle(TowerX, lowerbarrec.Y - game.imgTowerCharge1.Height, 
					game.imgTowerCharge1.Width, game.imgTowerCharge1.Height);
				// The charge frame is offset by the tick at which the shot began.
				var tick = this.TowerFireModeStartedOn + this.TowerFireMode;

				Primitives.DrawAnimated(bigtowerrec, tick,
					game.imgTowerCharge1, game.imgTowerCharge2, game.imgTowerCharge3);
			}
			else
			if (this.TowerFireMode == 3)
			{
				var bigtowerrec = new Rectangle(TowerX, lowerbarrec.Y - game.imgTowerCharge1.Height, 
					game.imgTowerCharge1.Width, game.imgTowerCharge1.Height);
				var tick = this.TowerFireModeStartedOn + this.TowerFireMode;

				Primitives.DrawAnimated(bigtowerrec, tick,
					game.imgTowerCharge4);
			}

			foreach (var a in this.Level.Agents)
			{
				if (a.Type == AgentType.LightningBolt)
					DrawLightningBolt(a);


				if (a.Type == AgentType.Tornado)
				{
					sb.Draw(game.imgTornado, new Rectangle((int)a.Position.X, (int)a.Position.Y, a.Width, a.Height), Color.White);
				}
			}

			// The sun disappears after a defeat.
			if (!this.IsDefeat)
				sb.Draw(game.imgSun, new Rectangle((int) this.Level.GodX, godY, 150, 150), Color.White);

			// Drawn after the sun, so the night overlay darkens it too.
			foreach (var a in this.Level.Agents)
			{
				if (a.Type == AgentType.Night)
				{
					sb.Draw(game.imgNight, new Rectangle(0, 0, a.Width, a.Height), Color.White);
				}
			}

			if (this.IsDefeat)
			{
				sb.Draw(game.imgSmallDefeat, new Rectangle(
					screenrec.Width / 2 - game.imgSmallDefeat.Width / 2,
					screenrec.Height / 2 - game.imgSmallDefeat.Height / 2,
					game.imgSmallDefeat.Width, 
					game.imgSmallDefeat.Height)
				, Color.White);
			}

			if (this.TowerDestroyMode >= 8)
			{
				sb.Draw(game.imgSmallVictory, new Rectangle(
					screenrec.Width / 2 - game.imgSmallVictory.Width / 2,
					screenrec.Height / 2 - game.imgSmallVictory.Height / 2,
					game.imgSmallVictory.Width,
					game.imgSmallVictory.Height)
				, Color.White);
			}


			sb.Draw(game.imgInGameLowerBar, lowerbarrec, Color.White);

			sb.Draw(game.imgGoldIcon, new Rectangle(lowerbarrec.X + 10, lowerbarrec.Y + 100, 50, 50), Color.White);
			Primitives.DrawSingleLineText(game.Player.Gold.ToString(), new Vector2(lowerbarrec.X + 70, lowerbarrec.Y + 110),
				Color.Black, game.fontGreater);

			var clockrec = new Rectangle(lowerbarrec.X + 10, lowerbarrec.Y + 150, 50, 50);
			Primitives.DrawAnimated(clockrec, this.AnimationTick, 
				game.imgClock1, game.imgClock2, game.imgClock3, game.imgClock4
				);
			Primitives.DrawSingleLineText(((int) game.CurrentLevel.SecondsRemaining) + " s", new Vector2(lowerbarrec.X + 70, lowerbarrec.Y + 160),
				Color.Black, game.fontGreater);

			sb.Draw(game.imgSunIcon, new Rectangle(lowerbarrec.X + 400, lowerbarrec.Y + 150, 50, 50), Color.White);

			sb.Draw(game.imgTowerIcon, new Rectangle(lowerbarrec.X + 450, lowerbarrec.Y + 150, 50, 50), Color.White);

			// Each bar has 126 px of inner height per 1.0 of value. Example: GodHP 0.5 fills 63 px
			// up from the bottom, starting at y + 12 + 126 - 63.
			var sunHeightToDraw = (int)(126 * this.Level.GodHP);
			var towerHeightToDraw = (int)(126 * this.Level.TowerPower);

			Primitives.DrawAndFillRectangle(
				new Rectangle(lowerbarrec.X + 405, lowerbarrec.Y + 10, 40, 130),
				Color.Gray, Color.Black);
			Primitives.FillRectangle(
				new Rectangle(lowerbarrec.X + 407, lowerbarrec.Y + 12 + 126 - sunHeightToDraw, 36, sunHeightToDraw), 
				Color.Lime);

			Primitives.DrawAndFillRectangle(
				new Rectangle(lowerbarrec.X + 455, lowerbarrec.Y + 10, 40, 130),
				Color.Gray, Color.Black);
			Primitives.FillRectangle(
				new Rectangle(lowerbarrec.X + 457, lowerbarrec.Y + 12 + 126 - towerHeightToDraw, 36, towerHeightToDraw), 
				Color.Yellow);



			// Power icons are laid out 70 px apart from x = 10. An icon is dimmed with translucent
			// black when its amount is 0 or it is cooling down, and the label shows the key and
			// the count.
			var xx = 10;

			foreach (KeyValuePair<PowerID, Power> entry in game.Player.Powers)
			{
				var id = entry.Key;
				var power = entry.Value;
				// Any power id not listed below keeps the label "Q".
				var key = "Q";
				if (id == PowerID.LightningBolt)
					key = "Q";
				if (id == PowerID.RayOfLight)
					key = "W";
				if (id == PowerID.MeteorStorm)
					key = "E";
				if (id == PowerID.Tornado)
					key = "R";
				if (id == PowerID.Night)
					key = "T";

				if (power.Amount > 0 && power.CoolsDownWhen < DateTime.Now)
				{
					sb.Draw(power.Icon, new Rectangle(xx, lowerbarrec.Y + 10, 70, 70), Color.White);
				}
				else
				{
					sb.Draw(power.Icon, new Rectangle(xx, lowerbarrec.Y + 10, 70, 70), Color.White);
					Primitives.FillRectangle(new Rectangle(xx, lowerbarrec.Y + 10, 70, 70), Color.FromNonPremultiplied(0, 0, 0, 150));
				}
				Primitives.DrawMultiLineText("[" + key + "] " + power.Amount, new Rectangle(xx, lowerbarrec.Y + 80, 70, 70), Color.Black, Library.FontTahomaNormal);

				xx += 70;
			}

			var msg = "";

			// Hints exist only for levels 1 to 3. Within a level, a later matching if overrides an
			// earlier one: at a fraction of 1 or more, "We did it" replaces the 0.95 line.
			var fractionOfTimePassed = 1f - game.CurrentLevel.SecondsRemaining / game.CurrentLevel.TimeLimit;

			if (game.CurrentLevelID == 1)
			{
				if (fractionOfTimePassed > 0.01f && fractionOfTimePassed < 0.1f)
					msg = "To move, use the [LEFT] and [RIGHT] keys. To throw a meteor, press the [UP] key.";

				// The else pairs only with this tower-power check, so the two messages split the
				// 0.25 to 0.3 window by whether the tower has any power.
				if (fractionOfTimePassed > 0.25f && fractionOfTimePassed < 0.3f && this.Level.TowerPower > 0)
					msg = "I fear the Tower will strike us soon.";

				else if (fractionOfTimePassed > 0.25f && fractionOfTimePassed < 0.35f && this.Level.TowerPower == 0)
					msg = "Good job, master. The Tower still doesn't have enough energy to fire.";

				if (fractionOfTimePassed > 0.95)
					msg = "Just a little while, longer, master, and the Tower will explode.";

				if (fractionOfTimePassed >= 1)
					msg = "We did it! We're alive!";
			}

			if (game.CurrentLevelID == 2)
			{
				if (fractionOfTimePassed < 0.1f)
					msg = "Keep in mind that you may hold the [UP] key to save your fingers.";

				if (fractionOfTimePassed > 0.1f && fractionOfTimePassed < 0.2f)
					msg = "Do not forget to use your god powers by pressing Q, W, E, R and T.";
				
				if (fractionOfTimePassed > 0.25f && fractionOfTimePassed < 0.3f)
					msg = "Brace for impact.";

				if (fractionOfTimePassed > 0.55f && fractionOfTimePassed < 0.6f)
					msg = "Another laser incoming.";

				if (fractionOfTimePassed > 0.95)
					msg = "Just a little while, longer, master, and the Tower will explode.";

				if (fractionOfTimePassed >= 1)
					msg = "We did it! We're alive!";
			}

			if (game.CurrentLevelID == 3)
			{
				if (fractionOfTimePassed > 0.1f && fractionOfTimePassed < 0.2f)
					msg = "The humans are scared of you, master. Nobody knows that better than I.";

				if (fractionOfTimePassed > 0.25f && fractionOfTimePassed < 0.3f)
					msg = "(thinking) I must tell the people to wait until I desert.";

				if (fractionOfTimePassed > 0.55f && fractionOfTimePassed < 0.6f)
					msg = "Another laser incoming.";

				if (fractionOfTimePassed > 0.95)
					msg = "Just a little while, longer, master, and the Tower will explode.";

				if (fractionOfTimePassed >= 1)
					msg = "We did it! We're alive!";
			}

			// The toucan appears in levels up to 3. It uses the speaking sprite with the text box
			// only when a message is set.
			if (game.CurrentLevelID <= 3)
			{
				var toucanrec = new Rectangle(lowerbarrec.Right - game.imgToucanNonSpeaking.Width, lowerbarrec.Y,
					game.imgToucanNonSpeaking.Width, game.imgToucanNonSpeaking.Height);

				if (msg == "")
				{
					sb.Draw(game.imgToucanNonSpeaking, toucanrec, Color.White);
				}
				else
				{
					sb.Draw(game.imgToucanSpeaking, toucanrec, Color.White);
					Primitives.DrawMultiLineText(msg, new Rectangle(toucanrec.X + 19, toucanrec.Y + 24, 313, 157),
						Color.Black, Library.FontTahomaNormal, Primitives.TextAlignment.CENTERED);
				}
			}

			base.Draw(sb, game, elapsedSeconds);
		}

		/// <summary>
		/// Paints every stored bolt segment with its own colour and width.
		/// </summary>
		private void DrawLightningBolt(Agent a)
		{
			foreach (var part in a.BoltParts)
			{
				Primitives.DrawLine(part.Start, part.End, part.Color, part.Width);
			}
		}
	}


}
