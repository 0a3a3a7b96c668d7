/*
 * Holds one ground cell's state: its type, whether it can be mined and which OParts item it
 * carries. RandomConfig rolls that state when Ground places or reuses the block. Dig spawns a
 * break effect and any OParts prefab at the block's position, and hiding the block is left to
 * Ground.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TelleLio.MainGameManager;
using TelleLio.SELRANEXSingleton;

namespace Stage
{
    public class GroundBlock : MonoBehaviour
    {
        public BlockType blockType = BlockType.Ground;

        [SerializeField] public bool _canMine;

        private OParts _oParts = OParts.None;

        [Header("オーパーツ用プレハブ")]
        [SerializeField]
        private GameObject ringOPartsPrefab = default;

        [Header("オーパーツ用プレハブ")]
        [SerializeField]
        private GameObject chaliceOPartsPrefab =default;

        [Header("オーパーツ用プレハブ")]
        [SerializeField]
        private GameObject ingotOPartsPrefab = default;

        /// <summary>
        /// Break effect spawned on each successful dig when assigned.
        /// </summary>
        [SerializeField] private GameObject m_Particle = null;

        /// <summary>
        /// 採掘する
        /// </summary>
        /// <param name="digPower">採掘力</param>
        public void Dig( float digPower)
        {
            if (!_canMine) return;

            // 破壊用Prefabを生成
            if (m_Particle != null)
            {
                // The effect copies the block's scale and is handed to MainGameManager.DestroyCool
                // with 2 seconds.
                GameObject particle = Instantiate(m_Particle, this.transform.position, transform.rotation);
                particle.transform.localScale = transform.localScale;
                MainGameManager.Instance.DestroyCool(particle, 2.0f);
            }

            switch (_oParts)
            {
                case OParts.RING:
                    Instantiate(ringOPartsPrefab, this.transform.position, Quaternion.identity);
                    break;

                case OParts.CHALICE:
                    Instantiate(chaliceOPartsPrefab, this.transform.position, Quaternion.identity);
                    break;

                case OParts.Ingot:
                    Instantiate(ingotOPartsPrefab, this.transform.position, Quaternion.identity);
                    break;

                case OParts.None:
                    break;
            }
        }

        /// <summary>
        /// オーパーツと採掘可否をランダムで設定する
        /// </summary>
        public void RandomConfig(IReadOnlyList<Material> materials, bool configCanDig = true)
        {
            // Values run 0 to 999: under 10 is a chalice (1%), 10 to 39 a ring (3%), 40 to 99 an
            // ingot (6%), and the rest nothing (90%).
            var rand = Random.Range(0, 1000);

            if (rand < 10)
            {
                _oParts = OParts.CHALICE;
            }
            else if (rand < 40)
            {
                _oParts = OParts.RING;
            }
            else if (rand < 100)
            {
                _oParts = OParts.Ingot;
            }
            else
            {
                _oParts = OParts.None;

                // Only blocks without OParts reroll minability, so a block given an OParts item
                // keeps whatever mine flag and material it had before.
                if (configCanDig)
                {
                    ConfigCanDig(materials);
                }
            }
        }

        void ConfigCanDig(IReadOnlyList<Material> materials)
        {
            // Range(0, 10) yields 0 to 9, so 9 of the 10 values make the block minable with
            // materials[0]; only 9 makes it unminable with materials[1].
            if (Random.Range(0, 10) <= 8)
            {
                _canMine = true;
                gameObject.GetComponent<MeshRenderer>().material = materials[0];
            }
            else
            {
                _canMine = false;
                _oParts = OParts.None;
                gameObject.GetComponent<MeshRenderer>().material = materials[1];
            }
        }
    }
}
