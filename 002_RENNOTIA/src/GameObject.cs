/*
 * Base class for drawable game entities: it stores a death flag, a scale and bounding volumes that
 * subclasses keep current, plus a TakeDamage hook that does nothing here. OCTreeNode sorts objects
 * into cells by reading BoundingSphere, so a subclass must move the sphere along with the object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using ObtaZo;

namespace RENNOTIA
{
    public class GameObject : DrawableGameComponent
    {
        #region Fields

        protected float scale = 1f;
        protected bool dead = false;
        protected bool giveEnabled = true;
        /// <summary>
        /// Nothing in this class updates the sphere; Satellite recomputes it from its transform on
        /// every Update.
        /// </summary>
        protected BoundingSphere boundingSphere;
        protected BoundingBox boundingBox;

        #endregion //Fields

        #region Properties

        /// <summary>
        /// Virtual so subclasses can widen the meaning of death. Mine also counts a disabled component
        /// as dead.
        /// </summary>
        public virtual bool Dead
        {
            get
            {
                return this.dead;
            }
        }

        public bool GiveEnabled
        {
            get
            {
                return this.giveEnabled;
            }
            set
            {
                this.giveEnabled = value;
            }
        }

        public BoundingSphere BoundingSphere
        {
            get
            {
                return boundingSphere;
            }
        }

        public BoundingBox BoundingBox
        {
            get
            {
                return boundingBox;
            }
        }

        public float Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
            }
        }

        #endregion //Properties

        #region Constructor

        public GameObject(Game game) : base(game)
        {
        }

        #endregion //Constructor

        /// <summary>
        /// Empty, so an object that does not override it ignores damage; Satellite overrides it to
        /// subtract HP and explode.
        /// </summary>
        public virtual void TakeDamage(GameTime gameTime, int damage)
        {
        }
    }
}
