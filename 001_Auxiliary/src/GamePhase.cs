using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Auxiliary
{
    /// <summary>
    /// One screen of the game, run by Root while it is the current phase.
    /// </summary>
    public class GamePhase
    {
        public GamePhaseID ID;

        /// <summary>
        /// Set by the phase while it changes to another one; input is then ignored.
        /// </summary>
        public bool InTransition;

        /// <summary>
        /// Set once the phase has been replaced and is no longer run.
        /// </summary>
        public bool ScheduledForElimination;

        /// <summary>
        /// Set by Initialize, so that Root initializes each phase only once.
        /// </summary>
        public bool Initialized;

        public GamePhase(GamePhaseID id)
        {
            ID = id;
        }

        public virtual void Initialize(Game game)
        {
            Initialized = true;
        }

        public virtual void Update(Game game, float elapsedSeconds)
        {
        }

        public virtual void Draw(SpriteBatch sb, Game game, float elapsedSeconds)
        {
        }
    }
}
