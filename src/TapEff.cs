/*
 * Each time this component is enabled, it restarts a set of particle systems with one shared
 * random seed and then shows a parent object.
 */
using UnityEngine;

public class TapEff : MonoBehaviour
{
    // on/off したときの再生アセットを指定
    [SerializeField] private GameObject[] obj;
    [SerializeField] private GameObject parent;

    private ParticleSystem[] ps;

    void OnEnable()
    {
        // Components are looked up only on the first enable and reused after that, so obj must not
        // change length later.
        if (ps == null)
        {
            ps = new ParticleSystem[obj.Length];
            for (int i = 0; i < obj.Length; i++)
            {
                ps[i] = obj[i].GetComponent<ParticleSystem>();
            }
        }

        // A single seed goes to every system, so they all vary together from one enable to the
        // next.
        uint seed = (uint)UnityEngine.Random.Range(0, 1234567);
        for (int i = 0; i < obj.Length; i++)
        {
            // 一度停止してから randomSeed を設定して再生開始、という処理を入れるとうまくいく。
            ps[i].Stop();
            ps[i].randomSeed = seed;
            ps[i].Play();
        }
        parent.SetActive(true);

        return;
    }
}
