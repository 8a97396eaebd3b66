/*
 * Keeps a fixed set of scanner effect objects and plays one at each scanned point. Start creates
 * m_MaxObjects inactive instances; OnScanned takes the first inactive one, activates it through
 * ShowScannerObject, moves it to the point and starts its screen marker if it has one. The
 * coroutine deactivates it when its clip ends, which returns it to the pool.
 */
using System.Collections;
using UnityEngine;

public class PzWaypointScannerPool : MonoBehaviour {
    public GameObject m_ScannerObjectPrefab;
    public int m_MaxObjects;

    private Animator[] m_Pool;

    /// <summary>
    /// When every pooled object is active, the scan shows nothing.
    /// </summary>
    public void OnScanned(PzWaypointInteraction interaction) {
        foreach(Animator child in m_Pool) {
            if(!child.gameObject.activeInHierarchy) {
                StartCoroutine(ShowScannerObject(child));
                child.transform.position = interaction.ScannableTransform.position;
                // A pooled object with a screen marker has it follow the point over the pool's canvas.
                PzWaypointScannerUIObject marker = child.GetComponent<PzWaypointScannerUIObject>();
                if(marker != null) {
                    Camera camera = Camera.main;
                    Vector2 vCanvasSize = ((RectTransform)GetComponentInParent<Canvas>().transform).sizeDelta;
                    marker.Begin(child.transform.position, Vector3.Distance(camera.transform.position, child.transform.position), vCanvasSize, vCanvasSize / 2, camera);
                }
                return;
            }
        }
    }

    private void Start() {
        m_Pool = new Animator[m_MaxObjects];
        for(int i = 0; i < m_MaxObjects; ++i) {
            m_Pool[i] = Instantiate(m_ScannerObjectPrefab, transform).GetComponent<Animator>();
            m_Pool[i].gameObject.SetActive(false);
        }
    }

    private IEnumerator ShowScannerObject(Animator scannerAnimator) {
        scannerAnimator.gameObject.SetActive(true);
        scannerAnimator.SetTrigger("Play");
        yield return null;
        // Waits a frame after the trigger, then for the length of the clip then playing on layer
        // 0.
        yield return new WaitForSeconds(scannerAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length);
        scannerAnimator.gameObject.SetActive(false);
    }
}
