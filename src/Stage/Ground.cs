/*
 * Builds a column of ground rows and extends it downward as the player descends. Each row is a
 * line of block instances from one prefab plus a wall on each side. Update adds one row below the
 * last whenever the player's height passes a threshold. Dig lets a minable block spawn its
 * effects, then DisableBlock hides it and returns ground-type blocks to a pool that Generate draws
 * from once it holds a full row. Inactive walls are reused the same way.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TelleLio.MainGameManager;
using TelleLio.SELRANEXSingleton;
using TelleLio.SoundManager;

namespace Stage
{
    public class Ground : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("インスタンシングするブロックのプレハブ")]
        private GameObject blockPrefab = default;
        
        [SerializeField]
        [Tooltip("インスタンシングする壁のプレハブ")]
        private GameObject wallPrefab = default;

        [SerializeField]
        [Tooltip("1行辺りのブロックの数")]
        private int oneLineBlocks;

        [SerializeField]
        [Tooltip("画面に表示する列の数(初期成分)")]
        private int viewableHeight;

        [SerializeField]
        private Material canMineTexture = default;
        [SerializeField]
        private Material cannotMineTexture = default;


        

        [SerializeField] private CharacterController m_Player = null;
        /// <summary>
        /// Finds the first CharacterController in the scene on first use and caches it.
        /// </summary>
        private CharacterController GetPlayer()
        {
            if (m_Player == null)
            {
                System.Type type = typeof(CharacterController);
                m_Player = (CharacterController)FindObjectOfType(type);

                if (m_Player != null)
                {
                    return m_Player;
                }
            }
            return m_Player;
        }

        /// <summary>
        /// デストローイした地面のリスト
        /// </summary>
        private readonly List<GameObject> _unusedBlocks = new List<GameObject>();

        /// <summary>
        /// 壁のPrefab
        /// </summary>
        private readonly List<GameObject> _walls = new List<GameObject>();
        
        /// <summary>
        /// Index 0 is the minable material and index 1 the unminable one, the order ConfigCanDig
        /// reads.
        /// </summary>
        private readonly List<Material> _materials = new List<Material>();

        /// <summary>
        /// これまでの最深に達した時の座標
        /// </summary>
        private int _deepestPos = 0;

        // Start is called before the first frame update
        void OnEnable()
        {
            var defaultPosition = Vector3.zero;

            _materials.Add(canMineTexture);
            _materials.Add(cannotMineTexture);
            
            // 指定行数分生成
            for (var i = 0; i < viewableHeight; i++)
            {
                var pos = defaultPosition - new Vector3(0, i, 0);
                Generate(pos);
            }
        }

        /// <summary>
        /// ブロックと壁を作成
        /// </summary>
        /// <param name="defaultPosition">大元の座標</param>
        void Generate(Vector3 defaultPosition)
        {
            GenerateWall(defaultPosition);

            // Offsets run from -n/2 in steps of 1 and give n blocks: n = 10 places blocks at x
            // offsets -5 to 4, and an odd n = 5 places them at -2.5 to 1.5.
            for (var i = -oneLineBlocks / 2f; i < oneLineBlocks / 2f; i++)
            {
                var newPosition = defaultPosition;
                newPosition.x += i;

                // Pooled blocks are reused only while the pool holds at least one full row;
                // otherwise a new block is created.
                if (!(_unusedBlocks.Count < oneLineBlocks))
                {
                    // 未使用ブロックを再利用
                    var block = _unusedBlocks[0];
                    _unusedBlocks.RemoveAt(0);
                    block.transform.position = newPosition;
                    block.SetActive(true);
                    // Reused blocks reroll both OParts and minability. New blocks pass false, so
                    // they keep the mine flag and material the prefab gives them and only reroll
                    // OParts.
                    block.GetComponent<GroundBlock>().RandomConfig(_materials);
                }
                else
                {
                    // 新規作成
                    var block = Instantiate(blockPrefab, newPosition, Quaternion.identity, transform);
                    block.GetComponent<GroundBlock>().RandomConfig(_materials, false);
                }
            }
        }

        /// <summary>
        /// 壁を作成
        /// </summary>
        void GenerateWall(Vector3 defaultPosition)
        {
            // With n = 10 the walls sit 10.5 to the left and 9.5 to the right of the row origin.
            var leftWallPosition = new Vector3(
                defaultPosition.x - oneLineBlocks / 2f - 5.5f,
                defaultPosition.y,
                defaultPosition.z
            );
            var rightWallPosition = new Vector3(
                defaultPosition.x + oneLineBlocks / 2f + 4.5f,
                defaultPosition.y,
                defaultPosition.z
            );

            var disabledWalls = _walls.Where(wall => !wall.activeInHierarchy).ToArray();

            // Two inactive walls are moved and reactivated; with fewer than two, a new pair is
            // created and added to _walls.
            if (disabledWalls.Length < 2)
            {
                _walls.Add(Instantiate(wallPrefab, leftWallPosition, Quaternion.identity, transform));
                _walls.Add(Instantiate(wallPrefab, rightWallPosition, Quaternion.identity, transform));
            }
            else
            {
                disabledWalls[0].transform.position = leftWallPosition;
                disabledWalls[1].transform.position = rightWallPosition;
                disabledWalls[0].SetActive(true);
                disabledWalls[1].SetActive(true);
            }
        }

        /// <summary>
        /// 現地最深に達した際の高さ
        /// </summary>
        public int DeepestPos => -(_deepestPos + viewableHeight);

        void Update()
        {
            // プレイヤーの現在高
            var playerPos = (int)GetPlayer().transform.position.y;

            // 追加生成可能な深さに達していなければスルー
            if (playerPos > _deepestPos + viewableHeight) return;

            _deepestPos--;

            // 指定位置で生成処理
            // The next row below the last one; OnEnable's rows end at y = -(viewableHeight - 1).
            Generate(new Vector3(0, _deepestPos - viewableHeight + 1, 0));
        }

        /// <summary>
        /// 採掘
        /// </summary>
        /// <param name="block">採掘する対象</param>
        /// <param name="power">採掘力</param>
        public void Dig(Collider block, float power, bool isFirst)
        {
            var blockType = block.GetComponent<GroundBlock>();

            // A collider without a GroundBlock, or one marked unminable, is left alone with no
            // shake or sound.
            if (blockType is null) return;

            if (!blockType._canMine) return;

            blockType.Dig(power);
            MainGameManager.Instance.Shake(null,0.1f,0.12f);


            // Random.Range with ints excludes the upper bound, so the result is 1, 2 or 3, one
            // value per dig sound.
            int randomDigSE = UnityEngine.Random.Range(1, 4);
            if (randomDigSE == 1)
            {
                SoundManager.Instance.SEPlay("Dig01");
            }
            else if (randomDigSE == 2)
            {
                SoundManager.Instance.SEPlay("Dig02");
            }
            else if (randomDigSE == 3)
            {
                SoundManager.Instance.SEPlay("Dig03");
            }


            // The block is hidden only after GroundBlock.Dig has spawned its particle and OParts
            // prefab at its position.
            DisableBlock(block);
        }

        /// <summary>
        /// ブロックを非表示にする
        /// </summary>
        /// <param name="block">非表示対象</param>
        public void DisableBlock(Collider block)
        {
            var blockObject = block.gameObject;
            blockObject.SetActive(false);

            // Only Ground-type blocks go back to the pool; other types stay inactive and are not
            // reused here.
            if (blockObject.GetComponent<GroundBlock>().blockType == BlockType.Ground)
                _unusedBlocks.Add(blockObject);
        }
    }
}
