namespace RENNOTIA
{
    /// <summary>
    /// A preset for an enemy ship: which model it uses, how strong it is, how fast it fires and
    /// how hard its shots hit. Enemies read their preset in LoadSettings and Respawn.
    /// </summary>
    public class EnemySettings
    {
        #region Fields

        private int id;
        private string contentName;
        private int powerRanking;
        private float fireRate;
        private float damageMultiplier;
        private float scale;
        private float forwardSpeed;
        private int maxHP;
        private float terminatorChance;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="EnemySettings"/> class.
        /// </summary>
        /// <param name="id">The preset ID that enemy lookups filter on.</param>
        /// <param name="contentName">The model name under Models//[color scheme]//.</param>
        /// <param name="powerRanking">The strength; a kill is worth five times this.</param>
        /// <param name="fireRate">The milliseconds between shots.</param>
        /// <param name="damageMultiplier">The multiplier on the damage of each shot.</param>
        /// <param name="scale">The model scale.</param>
        /// <param name="forwardSpeed">The forward speed, in units a second.</param>
        /// <param name="maxHP">The hit points the enemy starts with.</param>
        /// <param name="terminatorChance">The chance, 0 to 1, that the enemy aims at the player.</param>
        /// <param name="reserved1">Part of the presets' argument lists; not read.</param>
        /// <param name="reserved2">Part of the presets' argument lists; not read.</param>
        public EnemySettings(int id, string contentName, int powerRanking, float fireRate,
            float damageMultiplier, float scale, float forwardSpeed, int maxHP,
            float terminatorChance, bool reserved1, bool reserved2)
        {
            this.id = id;
            this.contentName = contentName;
            this.powerRanking = powerRanking;
            this.fireRate = fireRate;
            this.damageMultiplier = damageMultiplier;
            this.scale = scale;
            this.forwardSpeed = forwardSpeed;
            this.maxHP = maxHP;
            this.terminatorChance = terminatorChance;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The preset ID.
        /// </summary>
        public int ID
        {
            get { return id; }
        }

        /// <summary>
        /// The model name under Models//[color scheme]//.
        /// </summary>
        public string ContentName
        {
            get { return contentName; }
        }

        /// <summary>
        /// The strength of the enemy; a kill is worth five times this.
        /// </summary>
        public int PowerRanking
        {
            get { return powerRanking; }
        }

        /// <summary>
        /// The milliseconds between shots, before the random extra.
        /// </summary>
        public float FireRate
        {
            get { return fireRate; }
        }

        /// <summary>
        /// The multiplier on the damage of each shot.
        /// </summary>
        public float DamageMultiplier
        {
            get { return damageMultiplier; }
        }

        /// <summary>
        /// The model scale.
        /// </summary>
        public float Scale
        {
            get { return scale; }
        }

        /// <summary>
        /// The forward speed, in units a second.
        /// </summary>
        public float ForwardSpeed
        {
            get { return forwardSpeed; }
        }

        /// <summary>
        /// The hit points the enemy starts with.
        /// </summary>
        public int MaxHP
        {
            get { return maxHP; }
        }

        /// <summary>
        /// The chance, 0 to 1, that a respawned enemy aims its shots at the player.
        /// </summary>
        public float TerminatorChance
        {
            get { return terminatorChance; }
        }

        #endregion
    }
}
