/*
 * Builds layered scenery around this object and scrolls it as _movingStuff moves in x. Each grass
 * and hill layer gets three copies, placed at minus one, zero and plus one offset and parented to
 * this object. Update shifts a whole layer ahead by whole offsets whenever _movingStuff has gone
 * more than one offset past that layer's last shift. The far back hills follow the camera at three
 * quarters of its x motion, middle dandelions bounce off the plane's height, and once the game is
 * ending the dandelions and dust are destroyed.
 */
using UnityEngine;

public class GrassManager : MonoBehaviour {

    public GameObject _superFrontGrassPrefab;
    public GameObject _frontGrassPrefab;
    public float _frontGrassOffset;
    public GameObject _backGrassPrefab;
    public float _backGrassOffset;
    public GameObject _farBackGrassPrefab;
    public float _farBackGrassOffset;
    public GameObject _hillPrefab;
    public float _hillOffset;
    public GameObject _hillFarBackPrefab;
    public GameObject _dandelionFrontPrefab;
    public GameObject _dandelionMiddlePrefab;
    public GameObject _dustBackPrefab;
    public GameObject _movingStuff;
    public GameObject _mainCamera;
    public GameObject _initialCameraWaypoint;
    public GameObject _plane;

    private GameObject _superFrontGrass;
    /// <summary>
    /// Each layer array holds three copies ordered left, centre, right, filled in Start.
    /// </summary>
    private GameObject[] _frontGroups = new GameObject[3];
    private GameObject[] _backGroups = new GameObject[3];
    private GameObject[] _farBackGroups = new GameObject[3];
    private GameObject[] _hillGroups = new GameObject[3];
    private GameObject _hillFarBack;
    private GameObject _dandelionFront;
    private GameObject _dandelionMiddle;
    private GameObject _dustMotes;
    private ParticleEmitter _dandelionMiddleParticles;

    private float _frontPrevX;
    private float _backPrevX;
    private float _farBackPrevX;
    private float _hillsPrevX;

    private Transform _mainCameraTransform;
    private float _cameraPrevX;

    void Start()
    {
        // Superfront grass
        _superFrontGrass = Instantiate(_superFrontGrassPrefab) as GameObject;
        // Placed relative to the first camera waypoint and left unparented, so it never scrolls;
        // KillSuperFrontGrass removes it.
        _superFrontGrass.transform.position = _initialCameraWaypoint.transform.position + new Vector3(2, -10, 25);

        // Front grass
        _frontGroups[0] = SpawnGrass(_frontGrassPrefab, -_frontGrassOffset);
        _frontGroups[1] = SpawnGrass(_frontGrassPrefab, 0);
        _frontGroups[2] = SpawnGrass(_frontGrassPrefab, _frontGrassOffset);

        // Back grass
        _backGroups[0] = SpawnGrass(_backGrassPrefab, -_backGrassOffset);
        _backGroups[1] = SpawnGrass(_backGrassPrefab, 0);
        _backGroups[2] = SpawnGrass(_backGrassPrefab, _backGrassOffset);

        // Far back grass
        _farBackGroups[0] = SpawnGrass(_farBackGrassPrefab, -_farBackGrassOffset);
        _farBackGroups[1] = SpawnGrass(_farBackGrassPrefab, 0);
        _farBackGroups[2] = SpawnGrass(_farBackGrassPrefab, _farBackGrassOffset);

        // Hills
        _hillGroups[0] = SpawnGrass(_hillPrefab, -_hillOffset);
        _hillGroups[1] = SpawnGrass(_hillPrefab, 0);
        _hillGroups[2] = SpawnGrass(_hillPrefab, _hillOffset);

        // Far back hills
        _hillFarBack = Instantiate(_hillFarBackPrefab, transform.position, Quaternion.identity) as GameObject;

        _mainCameraTransform = Camera.main.transform;
        _cameraPrevX = _mainCameraTransform.position.x;

        // All four layers start from the same reference x, so their first shifts are measured from
        // where _movingStuff starts.
        _hillsPrevX = _farBackPrevX = _backPrevX = _frontPrevX = _movingStuff.transform.position.x;

        _dandelionFront = Instantiate(_dandelionFrontPrefab) as GameObject;
        _dandelionFront.transform.position = _mainCamera.transform.position + new Vector3(-10, 0, 5);
        // Parented to the main camera so the front dandelions stay in view as it moves.
        _dandelionFront.transform.parent = _mainCamera.transform;

        _dandelionMiddle = Instantiate(_dandelionMiddlePrefab) as GameObject;
        _dandelionMiddle.transform.position = transform.position + Vector3.left * 0 + Vector3.up * 7;
        _dandelionMiddle.transform.parent = _movingStuff.transform;
        _dandelionMiddleParticles = _dandelionMiddle.particleEmitter;

        _dustMotes = Instantiate(_dustBackPrefab) as GameObject;
        _dustMotes.transform.position = transform.position + Vector3.forward * 100 + Vector3.up * 10;
        _dustMotes.transform.parent = _movingStuff.transform;
    }

    void Update()
    {
        if (Globals._game.IsGameEnding)
        {
            // Runs every frame while the game is ending; the checks in CleanUp skip objects
            // already destroyed on an earlier frame.
            CleanUp();
            return;
        }

        float curX = _movingStuff.transform.position.x;

        ScrollGrass(_frontGroups, _frontGrassOffset, curX, ref _frontPrevX );
        ScrollGrass(_backGroups, _backGrassOffset, curX, ref _backPrevX );
        ScrollGrass(_farBackGroups, _farBackGrassOffset, curX, ref _farBackPrevX );
        ScrollGrass(_hillGroups, _hillOffset, curX, ref _hillsPrevX );

        ClampDandelions();

        float curCameraX = _mainCameraTransform.position.x;
        float cameraChangeX = curCameraX - _cameraPrevX;
        // Moving by 0.75 of the camera's change makes the far hills drift back at a quarter of the
        // camera's speed: a camera move of 4 units moves them 3.
        _hillFarBack.transform.Translate( Vector3.right * cameraChangeX * 0.75f );

        _cameraPrevX = curCameraX;
    }

    void ScrollGrass(GameObject[] grassGroup, float offset, float curX, ref float prevX) {
        float changeX = curX - prevX;

        // Only forward motion of more than one offset shifts a layer; moving back, or forward by
        // less, leaves it alone.
        if (changeX > offset )
        {
            // Example: offset 20, prevX 0 and curX 45 give a changeX of 45 and a scrollAmt of 2,
            // so every copy moves 40 right and prevX becomes 45.
            int scrollAmt = Mathf.FloorToInt(changeX / offset);

            foreach (GameObject grass in grassGroup)
            {
                grass.transform.Translate(Vector3.right * scrollAmt * offset);
            }

            prevX = curX;
        }
    }

    public void KillSuperFrontGrass()
    {
        Destroy( _superFrontGrass );
    }

    void ClampDandelions()
    {
        if (_plane != null)
        {
            // Particles are structs held in a returned array, so each changed one is stored back
            // into the array and the whole array is assigned back to the emitter.
            Particle[] dandelions = _dandelionMiddleParticles.particles;

            float planeY = _plane.transform.position.y;

            for (int i=0; i < dandelions.Length; ++i)
            {
                Particle p = dandelions[i];

                if (p.position.y < planeY) 
                {
                    Vector3 newPos = p.position;
                    newPos.y = planeY;

                    p.position = newPos;

                    Vector3 newVel = p.velocity * 0.75f;
                    // The bounce keeps 75 percent of the velocity and flips y at half strength:
                    // (2, -4, 0) becomes (1.5, 1.5, 0).
                    newVel.y = newVel.y * -0.5f;

                    p.velocity = newVel;

                    // Halving energy shortens the remaining life of a particle that hit the plane.
                    p.energy *= 0.5f;

                    dandelions[i] = p;
                }
            }

            _dandelionMiddleParticles.particles = dandelions;
        }
    }

    private GameObject SpawnGrass(GameObject prefab, float offset)
    {
        GameObject grass = Instantiate(prefab, transform.position + Vector3.right * offset, Quaternion.identity) as GameObject;
        // Parented here so the copies move with this manager.
        grass.transform.parent = transform;

        return grass;
    }

    public void CleanUp()
    {
        if (_dandelionFront)
        {
            Destroy(_dandelionFront);
        }

        if (_dandelionMiddle)
        {
            Destroy(_dandelionMiddle);
        }

        if (_dustMotes)
        {
            Destroy(_dustMotes);
        }
    }
}
