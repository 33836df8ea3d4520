using UnityEngine;

[RequireComponent(typeof(WaveController))]
public class ClickyWaves : MonoBehaviour
{
    [SerializeField]
    LayerMask trampLayer;

    WaveController wc;

    // Start is called before the first frame update
    void Start()
    {
        wc = GetComponent<WaveController>();
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;
            // Only hits on trampLayer count. The wave starts at the clicked surface point with
            // strength 1, matching the wave made at Start.
            if(Physics.Raycast(ray, out hit, float.MaxValue, trampLayer))
            {
                wc.MakeWave(hit.point, 1);
            }
        }
    }
}
