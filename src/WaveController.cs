/*
 * Simulates expanding ring waves on the trampoline mesh in two places that must agree: a shader,
 * fed each frame with the wave and player arrays through a MaterialPropertyBlock, and
 * GetWaveAtPosition, which repeats the wave math on the CPU so players can bounce on it. MakeWave
 * writes into a fixed pool of 32 slots, reusing expired or oldest ones, and Update ages every slot
 * until it counts as finished. Positions are stored as 0 to 1 coordinates across the mesh square.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class WaveController : MonoBehaviour
{
    /// <summary>
    /// Holds the combined wave height at a point, a surface normal, and a sum of unit directions
    /// away from each active wave centre.
    /// </summary>
    public struct WaveInfo
    {
        public float height;
        public Vector3 normal;
        public Vector2 pushDir;
    }

    new Renderer renderer;
    MaterialPropertyBlock block;

    [SerializeField]
    float meshSize = 20;
    [SerializeField]
    float waveGrowthRate = .5f;

    [SerializeField]
    float waveWidth = .25f;
    [SerializeField]
    float waveHeight = .5f;
    [SerializeField]
    float fadePow = 2;
    [SerializeField]
    float sizePow = 2;

    [SerializeField]
    float shadowSize = .05f;
    [SerializeField]
    float minShadowHeight = -2f;
    [SerializeField]
    float maxShadowHeight = 6f;

    Vector4[] playerPoints = new Vector4[4];
    /// <summary>
    /// Each slot packs the centre as x, y in 0..1 mesh coordinates, the age as z counting up from
    /// 0, and the strength as w; an age of 1 or more means the wave is finished.
    /// </summary>
    Vector4[] waves = new Vector4[32];
    int registeredPlayers = 0;

    Transform[] playerTransforms = new Transform[4];

    // Start is called before the first frame update
    void Start()
    {
        block = new MaterialPropertyBlock();
        renderer = GetComponent<Renderer>();

        // These floats are sent only here, so inspector changes after Start alter the CPU math but
        // not the shader.
        block.SetFloat("_WaveWidth", waveWidth);
        block.SetFloat("_WaveHeight", waveHeight);
        block.SetFloat("_FadePow", fadePow);
        block.SetFloat("_SizePow", sizePow);

        block.SetFloat("_ShadowSize", shadowSize);
        block.SetFloat("_MinShadowHeight", minShadowHeight);
        block.SetFloat("_MaxShadowHeight", maxShadowHeight);

        for(int i = 0; i < playerPoints.Length; i++)
        {
            // Placeholder positions until players register and Update overwrites their slots.
            playerPoints[i] = new Vector4(.25f * i, 1, .25f * i, 1);
        }
        
        block.SetVectorArray("_PlayerPoints", playerPoints);


        for(int i = 0; i < waves.Length; i++)
        {
            // Every slot starts as finished so no waves show before MakeWave is called.
            waves[i].z = 1;
        }
        MakeWave(transform.position, 1);
        block.SetVectorArray("_Waves", waves);

        renderer.SetPropertyBlock(block);
    }

    // Update is called once per frame
    void Update()
    {

        for(int i = 0; i < registeredPlayers; i++)
        {
            Vector2 playerPos = GetRelativePosition(playerTransforms[i].position);
            playerPoints[i] = new Vector4(playerPos.x, playerTransforms[i].position.y - 1, playerPos.y, 1);
        }

        block.SetVectorArray("_PlayerPoints", playerPoints);

        for (int i = 0; i < waves.Length; i++)
        {
            // At the default rate of 0.5, a wave lives two seconds, from age 0 to 1.
            waves[i].z += waveGrowthRate * Time.deltaTime;
        }
        block.SetVectorArray("_Waves", waves);
        renderer.SetPropertyBlock(block);
    }

    private void OnDrawGizmosSelected()
    {
        // Samples a 24 by 24 grid over the mesh square and draws each point's normal, scaled by
        // its height.
        int gizTex = 24;

        Vector3 botLeft = transform.position + meshSize * new Vector3(-.5f, 0, -.5f);

        float resolution = meshSize / (gizTex - 1f);

        for (int i = 0; i < gizTex; i++)
        {
            for (int j = 0; j < gizTex; j++)
            {
                Vector3 texPos =botLeft + new Vector3(resolution*j, 0, resolution*i);
                WaveInfo wInfo = GetWaveAtPosition(texPos);

                Gizmos.color = new Color(0, wInfo.normal.x * wInfo.height, wInfo.normal.z * wInfo.height);

                Gizmos.DrawRay(texPos + (Vector3.up * wInfo.height), wInfo.normal * wInfo.height * 1.0f);
                Gizmos.DrawSphere(texPos + (Vector3.up * wInfo.height), 0.05f);
            }
        }
    }

    public void MakeWave(Vector3 worldPos, float strength)
    {
        Vector2 texCoords = GetRelativePosition(worldPos);
        waves[GetNewWaveIndex()] = new Vector4(texCoords.x, texCoords.y, 0, strength);
    }

    /// <summary>
    /// Maps world XZ to 0..1 across the mesh: with meshSize 20, a point 5 units right of the centre
    /// gives 5 / 20 + 0.5 = 0.75.
    /// </summary>
    private Vector2 GetRelativePosition(Vector3 worldPos)
    {
        return (new Vector2(worldPos.x - transform.position.x, worldPos.z - transform.position.z) / meshSize) + (0.5f * Vector2.one);
    }

    private float SmoothStep(float edge0, float edge1, float x)
    {
        // Scale, and clamp x to 0..1 range
        float t = Mathf.Clamp01((x - edge0) / (edge1 - edge0));
        // Evaluate polynomial
        return t * t * (3 - 2 * t);
    }

    public void RegisterPlayerTransform(Transform player)
    {
        // Slots fill in registration order; Update writes only the first registeredPlayers slots.
        playerTransforms[registeredPlayers++] = player;
    }

    public WaveInfo GetWaveAtPosition(Vector3 worldPos)
    {

        WaveInfo ret = new WaveInfo();

        Vector2 texCoords = GetRelativePosition(worldPos);
        ret.height = 0;
        ret.pushDir = new Vector2(0, 0);

        Vector2 surfN = new Vector2(0, 0);

        float playerSquashing = Mathf.Clamp01(5 * (0.5f * Vector2.one - texCoords).magnitude *2 - 4);

        for (int i = 0; i < waves.Length; i++)
        {
            if (waves[i].z >= 1)
                continue;

            // Unweighted, so each active wave adds a full unit push whatever its distance.
            Vector2 pushDir = ((texCoords - (Vector2)waves[i])).normalized;

            ret.pushDir += pushDir;


            float dist = ((Vector2)waves[i] - texCoords).magnitude;

            // The ring radius 1 - (1 - age)^sizePow grows fast, then slows; the result is 0 where
            // the radius has not reached dist and 1 once it passes dist + waveWidth. At age 0.5
            // with sizePow 2, the radius is 0.75.
            float height = SmoothStep(  dist, 
                                        dist + waveWidth, 
                                        1 - Mathf.Pow(1 - waves[i].z, sizePow)
                                        );

            // Equals 0.5(1 - cos 2πh): zero at 0 and 1 and peaking at 1 for 0.5, so only the band
            // just inside the ring front rises.
            float wCos = .5f*(Mathf.Sin(height * 2 * 3.14159f - 3.14159f / 2f) + 1);

            // Fades with age: at age 0.5 with fadePow 2, the factor is 0.75.
            float w = wCos * waves[i].w * Mathf.Max(1 - Mathf.Pow(waves[i].z, fadePow),0);

            // Overlapping waves stack at half weight unless the new wave alone is higher.
            ret.height = Mathf.Max(ret.height + (.5f * w), w);

            surfN += ((texCoords - (Vector2)waves[i])).normalized * Mathf.Sin(height * 2 * 3.14159f);
        }

        Vector3 norm3 = new Vector3(surfN.x, 1, surfN.y);

        ret.normal = norm3.normalized;

        return ret;
    }

    /// <summary>
    /// Returns the first slot with an age above 1, otherwise the largest age, with ties going to
    /// the lowest index. Right after Start every age is exactly 1, so slot 0 is chosen.
    /// </summary>
    int GetNewWaveIndex()
    {
        int oldestWave = 0;
        float oldestAge = float.MinValue;
        for (int i = 0; i < waves.Length; i++)
        {
            if (waves[i].z > 1)
                return i;
            else if (waves[i].z > oldestAge)
            {
                oldestWave = i;
                oldestAge = waves[i].z;
            }
        }
        
        return oldestWave;
    }
}
