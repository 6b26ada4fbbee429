/*
 * Represents one cell of the maze grid and everything that can sit on it: neighbour links, gate,
 * resonance stone, artifact, chest, start and end zones, and pickups. Once Inject has supplied the
 * controllers, every LateUpdate runs CheckVisibility. That method measures the distance to the
 * player, and in boss levels to the nearest boss. It then raises or lowers the tile through the
 * animator's "Active" bool, with a sound on each change, and raises TileStateChangeEvent for enemy
 * path finding. ActivateRequirement hides a tile behind particles and a tall collider until
 * RequirementMet restores it, and IsValidTileForAIToWalk reports that state. Hidden coins are
 * spawned from the pool as the player approaches, and item references can be dropped later by a
 * coroutine that counts down frame by frame.
 */
using UnityEngine;
using Pool = Minotia.Pool.Pool;
using System;
using System.Collections.Generic;
using System.Collections;
using Minotia.Controller;
using Dalvizo;
using Dalvizo.Models;

namespace Dalvizo
{
    public class Tile : MonoBehaviour
    {
		/// <summary>
		/// Stays null until Inject is called; LateUpdate does no visibility work while it is null.
		/// </summary>
		private IMazeController mazeController;
        private IInventoryController inventoryController;



        [SerializeField]
        private TileType mType;
        /// <summary>
        /// Read by TilePicker.SetTiles to choose the tile's rotation and its material array.
        /// </summary>
        public TileType Type
        {
            get { return mType; }
            set { mType = value; }
        }
        public bool active;

        public ColorId colorId;

        private int? _x;
        private int? _y;

        /// <summary>
        /// Grid column, read once from localPosition.x cast to int and then cached; the cast
        /// truncates toward zero, so 3.9 gives 3. Moving the transform later does not change it
        /// unless the setter is used.
        /// </summary>
        public int x {
            get {
                if(!_x.HasValue) {
                    _x = (int)transform.localPosition.x;
                }

                return _x.Value;
            }

            set {
                _x = value;
            }
        }

        /// <summary>
        /// Grid row, read from localPosition.z rather than y because the grid lies on the x/z
        /// plane; it is cached after the first read, like x.
        /// </summary>
        public int y {
            get {
                if(!_y.HasValue) {
                    _y = (int)transform.localPosition.z;
                }

                return _y.Value;
            }

            set {
                _y = value;
            }
        }

        /// <summary>
        /// Set only through SetRandomPath and RemoveRandomPath, which also rename the GameObject.
        /// </summary>
        public bool randomPath { get; protected set; }
        public int randomPathId { get; protected set; }

        public bool altPath { get; protected set; }
        public int altSetId { get; protected set; }
        public int altPathId { get; protected set; }
        

        public Color color;

		public Tile northTile, southTile, eastTile, westTile;


        public ArtifactLocation artifactLocation;
        public ThunderboltLocation thunderboltLocation;
		public BossLocation bossLocation;

		public int stoneGateId;
		public ResonanceStone stone;

		public Gate gate;

		public StartZone startZone;
		public EndZone endZone;

		public Quaternion linkedGameObjectRotation;

		public TimeCapsule timeCapsule;

		public HadesCoin hadesCoin;
        public bool chestTile = false;
        public ChestLocation chestLocation;

        [Range(0, 100)]
        public int coinChance = 10;
        /// <summary>
        /// Counts as occupying the tile in CanPlaceItem and keeps the animator running in
        /// OnInActiveAnimationFinished.
        /// </summary>
        [NonSerialized]
        public ItemPickup coinReference;

        /// <summary>
        /// When true, CheckVisibility tries once to spawn a coin the first time the player comes
        /// within the object spawn distance, then clears this flag.
        /// </summary>
        public bool hiddenCoin;
        public ItemPickup itemReference;

        /// <summary>
        /// Set by Start for inactive, start and end tiles and by ActivateRequirement; while true,
        /// CheckVisibility and ForceVisible leave the animator disabled.
        /// </summary>
        [NonSerialized]
        public bool isHidden;

        [SerializeField]
        public Minotia.ParticleEvent requirementEffect;
        private Transform requirementParticleTransform;

        /// <summary>
        /// Found among the tile's children on first access and cached; the requirement methods
        /// change only its height.
        /// </summary>
        public BoxCollider boxCollider
        {
            get
            {
                if(_boxCollider == null)
                {
                    _boxCollider = transform.GetComponentInChildren<BoxCollider>();
                }

                return _boxCollider;
            }
            set
            {
                _boxCollider = value;
            }
        }
        private BoxCollider _boxCollider;

        [SerializeField]
        private AudioEvent riseSound;
        

        private bool isRequirementTile = false;
        private bool requirementFulfilled = false;

        private Animator _anim;
        /// <summary>
        /// Found among the children on first use; Start also assigns it directly.
        /// </summary>
        public Animator anim
        {
            get
            {
                if(_anim == null)
                {
                    _anim = GetComponentInChildren<Animator>();
                }

                return _anim;
            }
            set { _anim = value; }
        }
        /// <summary>
        /// Remembers whether the tile is currently raised, so the sound and the "Active" bool
        /// change only on transitions and not on every frame.
        /// </summary>
        private bool wasVisible = false;

        private System.Random rand = new System.Random();

        /// <summary>
        /// ActivateRequirement applies the tall height and RequirementMet restores the normal one.
        /// </summary>
        private float COLLIDER_HEIGHT = 2;
        private float REQ_COLLIDER_HEIGHT = 15;

		// Delegates
        public delegate void TileStateChangedDelegate(bool s);
		/// <summary>
		/// Raised on every CheckVisibility pass with the current in-range result, not only when
		/// that result changes.
		/// </summary>
		public event TileStateChangedDelegate TileStateChangeEvent;

        /// <summary>
        /// Must be called before LateUpdate does any work and before SetPickupItem, which passes
        /// these controllers on to the pickup.
        /// </summary>
        public void Inject(IMazeController mc, IInventoryController ic)
        {
            mazeController = mc;
            inventoryController = ic;
        }
        
        /// <summary>
        /// Figure out if the tile is a requirement tile
        /// and if so make sure that the requirement is met
        /// </summary>
        /// <returns>Boolean on whether the enemy should be allowed to be placed on this tile or not.</returns>
        public bool IsValidTileForAIToWalk()
        {
            // isRequirementTile is set only by ActivateRequirement and is never cleared, so plain
            // tiles return true and requirement tiles follow requirementFulfilled.
            if(isRequirementTile == false)
            {
                return true;
            }

            return requirementFulfilled;
        }

        /// <summary>
        /// Stretches the collider up to REQ_COLLIDER_HEIGHT, shows the requirement particles, hides
        /// the graphics and stops the animator.
        /// </summary>
        public void ActivateRequirement()
        {
            isRequirementTile = true;
            requirementFulfilled = false;

            Vector3 size = boxCollider.size;
            size.y = REQ_COLLIDER_HEIGHT;
            boxCollider.size = size;

            // Particles spawned by an earlier call stay under the tile and are only replayed, so
            // activating again does not spawn a second effect.
            if(requirementParticleTransform)
            {
                ParticleSystem[] requirementParticles = requirementParticleTransform.GetComponentsInChildren<ParticleSystem>();

                foreach(ParticleSystem particleSystem in requirementParticles)
                {
                    particleSystem.Play();
                }
            }
            else
            {
                requirementParticleTransform = requirementEffect.Spawn(transform.position).transform;
                // Parenting makes the effect move and deactivate with the tile and lets later
                // calls find it again.
                requirementParticleTransform.parent = transform;
            }

            isHidden = true;

            // Depends on a child named "Graphics"; without one, FindChild returns null and this
            // line throws.
            transform.FindChild("Graphics").gameObject.SetActive(false);
            anim.enabled = false;
        }

        /// <summary>
        /// Undoes ActivateRequirement: the collider returns to normal height, the particles are
        /// stopped but kept for reuse, and the graphics and animator come back on. The tile is
        /// still a requirement tile, so the AI check now sees it as fulfilled.
        /// </summary>
        public void RequirementMet()
        {
            requirementFulfilled = true;

            Vector3 size = boxCollider.size;
            size.y = COLLIDER_HEIGHT;
            boxCollider.size = size;

            if(requirementParticleTransform)
            {
                ParticleSystem[] requirementParticles = requirementParticleTransform.GetComponentsInChildren<ParticleSystem>();

                foreach(ParticleSystem particleSystem in requirementParticles)
                {
                    particleSystem.Stop();
                }
            }

            isHidden = false;
            transform.FindChild("Graphics").gameObject.SetActive(true);
            anim.enabled = true;
        }

        public void SetRandomPath(int pathId)
        {
            randomPath = true;
            randomPathId = pathId;

            this.gameObject.name = "Random path " + pathId;
        }

        public void RemoveRandomPath()
        {
            randomPath = false;
            randomPathId = 0;

            // Restores the default name, for example "Tile x: 3 y: 5"; reading x and y here fills
            // their caches if they were still empty.
            this.gameObject.name = "Tile x: " + x + " y: " + y;
        }

        /// <summary>
        /// Marks the tile as part of alternative path pathId in set setId and renames it to match.
        /// </summary>
        public void SetAltPath(int setId, int pathId)
        {
            altPath = true;
            altSetId = setId;
            altPathId = pathId;

            this.gameObject.name = "Alt path " + setId + " " + pathId;
        }

        public void RemoveAltPath()
        {
            altPath = false;
            altSetId = 0;
            altPathId = 0;

            this.gameObject.name = "Tile x: " + x + " y: " + y;
        }

        void Start()
        {
            // Gives the gate a back reference to this tile.
            if (gate) gate.SetTile(this);
            
			anim = GetComponentInChildren<Animator>();
            // Inactive, start and end tiles begin hidden, with their graphics off and no
            // animation.
            if(colorId == ColorId.InactiveTile || colorId == ColorId.Start || colorId == ColorId.End)
            {
                isHidden = true;
                transform.FindChild("Graphics").gameObject.SetActive(false);
                anim.enabled = false;
            }
        }

        void OnEnable()
        {
        }

        void OnDisbale()
        {
        }

        void LateUpdate()
        {
			if(mazeController == null)
				return;
			
			CheckVisibility();
        }

        // When a tile finishes moving down, we want to turn off the animation component
        // so we can do it at our leisure.
        public void OnInActiveAnimationFinished()
        {
            // Hidden tiles already have their animator disabled.
            if (isHidden) return;

            // Don't bother with animations if we don't have any items
            if (!itemReference && !coinReference && !gate && !artifactLocation && !chestLocation && !stone && !endZone && !startZone)
            {
                anim.enabled = false;
            }
        }

        private void CheckVisibility()
        {
            float dist = Vector3.Distance(transform.position, mazeController.GetPlayer().transform.position);
            float distBoss = 0;
            // The boss distance counts only in DefeatTheBoss levels and only if a boss is found;
            // otherwise isBoss is cleared, so the boss tests below can never pass.
            bool isBoss = mazeController.GetMazeInfo().levelGoal == MazeData.LevelGoal.DefeatTheBoss;

            if (isBoss)
            {
                Boss boss = mazeController.GetNearestBoss(transform.position);

                if (boss)
                {
                    distBoss = Vector3.Distance(transform.position, boss.transform.position);
                }
                else
                {
                    isBoss = false;
                }
            }

            float colliderExpand = 1f;

            // Gates use a trigger radius 20% larger: with a trigger distance of 5, the tile rises
            // within 6.
            if (gate)
            {
                colliderExpand = 1.2f;
            }

            if (hiddenCoin && dist < mazeController.GetObjectSpawnDistance())
            {
                // A coin is spawned only if the tile does not already hold anything active.
                if (!this.ContainsItem)
                {
                    ItemPickup itemGo = Minotia.Pool.Pool.Spawn(mazeController.GetMazeData().coinList.GetItemPickup(true), 
                        transform.position + new Vector3(0,0.75f,0), Quaternion.identity, true);

                    if (itemGo != null)
                    {
                        itemGo.Inject(inventoryController, mazeController);

                        this.itemReference = itemGo;

                        // A positive despawn time schedules RemovePickupItem, which drops
                        // itemReference after that many seconds.
                        if (itemReference.GetDespawnTime() > 0f)
                        {
                            this.RemovePickupItem(itemReference.GetDespawnTime());
                        }
                    }
                }

                // Cleared whether or not the spawn succeeded, so this runs at most once until the
                // flag is set again.
                hiddenCoin = false;
            }

            // If player is close enough, audio plays and
            // tile comes up.
            if (dist < mazeController.GetPlayerTileTriggerDistance() * colliderExpand || (isBoss && distBoss < mazeController.GetPlayerTileTriggerDistance()))
            {
                // A hidden tile keeps its animator off, though the "Active" bool below is still
                // set.
                if(!isHidden)
                {
                    anim.enabled = true;
                }
			
				if(colorId != ColorId.Unused01 && wasVisible == false)
				{
					riseSound.PlaySfx();

                    anim.SetBool("Active", true);
                }

				wasVisible = true;
			}
            else if(this.ContainsItem)
            {
                
                if (colorId != ColorId.Unused01 && wasVisible == false)
				{
					riseSound.PlaySfx();


                    anim.SetBool("Active", true);
                }

				wasVisible = true;
            }
			else // Only activate stuff once
			{


                // Lowering plays the same rise sound as raising.
                if (colorId != ColorId.Unused01 && wasVisible == true)
                {
                    riseSound.PlaySfx();

              
                    anim.SetBool("Active", false);
                }

				wasVisible = false;
			}

			// Repeats the range test above, this time to drive the path-finding event.
			if (dist < mazeController.GetPlayerTileTriggerDistance() * colliderExpand || (isBoss && distBoss < mazeController.GetPlayerTileTriggerDistance()))
			{
				// for enemy path finding
				if(TileStateChangeEvent != null)
				{
					TileStateChangeEvent(true);
				}
			}
			else
			{
				if(TileStateChangeEvent != null)
				{
					TileStateChangeEvent(false);
				}
			}
        }

        /// <summary>
        /// Raises the tile as if the player were in range; the next CheckVisibility lowers it again
        /// unless the player is near or the tile holds an item.
        /// </summary>
        public void ForceVisible()
        {
            if (!isHidden)
            {
                anim.enabled = true;
            }

            if (colorId != ColorId.Unused01 && wasVisible == false)
            {
                riseSound.PlaySfx();


                anim.SetBool("Active", true);
            }

            wasVisible = true;
        }
		/// <summary>
		/// Returns false if an artifact location, gate, stone, coin or item is present, whether or
		/// not those objects are active.
		/// </summary>
		public bool CanPlaceItem()
		{
            //If we have a gate on us already, we shouldn't put another object here
            if (this.artifactLocation || this.gate || this.stone || this.coinReference || this.itemReference)
            {
                return false;
            }
            return true;
		}
		
		/// <summary>
		/// Checked in order: a chest on a Chest tile, then an active item, gate or stone, then an
		/// active artifact key, then any start or end zone. Inactive objects do not count.
		/// </summary>
		public bool ContainsItem {
			get {
                if (colorId == ColorId.Chest && chestLocation && chestLocation.chest) // Check Chests
                {
                    return true;
                }
                else if (itemReference && itemReference.gameObject.activeSelf) // Check Items
				{
					return true;
				}
                else if (gate && gate.gameObject.activeSelf) // Check Gates
                {
                    return true;
                }
                else if (stone && stone.gameObject.activeSelf) // Check Gemstones
                {
                    return true;
                }
                else if (artifactLocation && artifactLocation.key && artifactLocation.key.gameObject.activeSelf)
                {
                    return true;
                }
                else if (startZone || endZone)
                {
                    return true;
                }
                else if (colorId == ColorId.Unused01) // Hades coin
                {
                    return false;
                }

				return false;
			}
		}

        /// <summary>
        /// In the editor, inactive tiles have their graphics hidden and are drawn as a
        /// half-transparent magenta box sunk slightly below the tile.
        /// </summary>
        void OnDrawGizmos()
        {
            if (colorId == ColorId.InactiveTile)
            {
                transform.FindChild("Graphics").gameObject.SetActive(false);
                Gizmos.color = new Color(1, 0, 1, 0.5f);
                Gizmos.DrawCube(transform.position - Vector3.up*.175f, new Vector3(1, .5f, 1));
            }
        }

        /// <summary>
        /// Expects a non-null pickup; subscribing ItemCollected lets collecting it turn this tile
        /// into a standard tile.
        /// </summary>
        public void SetPickupItem(ItemPickup pickup)
        {
            this.itemReference = pickup;
            this.itemReference.OnItemCollectedEvent += this.ItemCollected;
            this.itemReference.Inject(inventoryController, mazeController);
        }

        public void RemovePickupItem(float delay)
        {
            StartCoroutine(RemoveItemReference(delay));
        }

        /// <summary>
        /// Counts delay down by Time.deltaTime once per frame. A delay of 0 or less clears the
        /// reference at once, without waiting a frame. If the tile goes inactive while waiting, the
        /// coroutine stops and the reference stays set.
        /// </summary>
        private IEnumerator RemoveItemReference(float delay)
        {
            while (delay > 0)
            {
                yield return null;

                if(this.gameObject.activeInHierarchy == false)
                {
                    yield break;
                }

                delay -= Time.deltaTime;
            }

            if (this.itemReference != null)
            {
                // Unsubscribes before dropping the reference, so a later collection of that pickup
                // no longer changes this tile.
                this.itemReference.OnItemCollectedEvent -= this.ItemCollected;
            }
            this.itemReference = null;
        }

        public void ItemCollected()
        {
            // After this, the Chest check in ContainsItem and the Unused01 checks in
            // CheckVisibility no longer apply to the tile.
            colorId = ColorId.StandardTile;
        }

    }
}
