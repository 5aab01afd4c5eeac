/*
 * Spawner block that, whenever its spawned block is gone, counts TimeCreate down and then asks
 * GridBuilder for a block one row above. The new block starts at the spawner and slides up to its
 * grid position.
 */
using DG.Tweening;
using UnityEngine;

namespace Script
{
    public class BlockCreator : Block
    {
        public float TimeCreate = 1;
        private GridBuilder _gridBuilder;

        private Block _block;

        private void Start()
        {
            _gridBuilder = FindFirstObjectByType<GridBuilder>();
        }

        /// <summary>
        /// The spawned block goes away together with its spawner.
        /// </summary>
        public void OnDestroy()
        {
            if (_block != null)
                Destroy(_block.gameObject);
        }

        public override void UpdateBase()
        {
            if (_block == null)
            {
                TimeCreate -= Time.deltaTime;
                if (TimeCreate <= 0)
                {
                    _block = _gridBuilder.CreateBlock(X, Y + 1, 0);
                    // The grid-assigned position is kept as the tween target before the block is
                    // moved onto the spawner.
                    var posTo = _block.transform.position;
                    _block.transform.position = gameObject.transform.position;
                    _block.transform.DOMoveY(posTo.y, 0.5f);
                    
                    // The next wait is always 1 second, whatever the inspector started with.
                    TimeCreate = 1;
                }
            }
        }
    }
}
