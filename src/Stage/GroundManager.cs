using UnityEngine;
using UnityEngine.UI;
using TelleLio.SELRANEXSingleton;


namespace Stage
{
    /// <summary>
    /// ブロックを生成・管理・切断するスクリプト
    /// </summary>
    public class GroundManager : SingletonMonoBehaviour<Ground>
    {
    }
}
