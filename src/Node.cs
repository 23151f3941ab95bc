/*
 * One point in the branching network. InitNode runs once and uses the node's size to choose its
 * role. A node large enough to split, and closer to networkCreatorPrefab than maxNodeDistance,
 * spawns two or three child branches. These share its size by random proportions. A node too small
 * to split becomes a capped leaf: it gains a sphere collider, its accumulation rate starts at the
 * parent branch's size, and it is counted on the Arbiter. Only capped nodes do work in Update.
 * They grow their size by the rate and keep the particle count topped up. They refresh the
 * collider radius every 30 frames and the floating text label every 60. UpdateValues and
 * Disconnect change the rate from outside.
 */
using UnityEngine;

public class Node : MonoBehaviour
{
    public GameObject branchPrefab;
    public GameObject networkCreatorPrefab;
    public GameObject nodeTextPrefab;
    
    public GameObject parentBranch;
    public GameObject[] childBranches;
    public Color32 individualParticleColor;
    public Color32 textColor;

    public GameObject textObject;

    Arbiter arbiter;

    public float size;
    public Vector3 worldPosition;
    public float accumulationRate;

    /// <summary>
    /// Also set through the Capped property. Update does nothing until it is true.
    /// </summary>
    public bool capped = false;
    public bool displayText = false;
    /// <summary>
    /// Makes sure the rate reset in UpdateSize happens only once.
    /// </summary>
    public bool adjustedAR = false;
    /// <summary>
    /// Once this is true, UpdateValues ignores any further rate changes.
    /// </summary>
    public bool disconnected = false;

    public float maxNodeDistance = 10000f;
    public float minNodeSize = 5f;
    public float minNodeSpace = 1000f;
    public float maxNodeSpace = 3000f;
    public float maxNodeSize = 10000f;

    public float emitterSizeRatio = 0.5f;
    public float sizeToPSystemSize = 0.25f;
    public float individualParticleSize = 50;

    public float arbitraryTextYOffset = 50f;

    public float minBranchProportion = 0.1f;
    public float maxBranchProportion;
    public int maxSplits = 3;
    public float maxAngleBetweenSplits = Mathf.PI;
    public float minAngleBetweenSplits;

    private ParticleSystem thePS;
    private SphereCollider sc;
    private TextMesh tm;

    /// <summary>
    /// Both frame counters start at 0, so the first capped Update refreshes the collider and the
    /// text straight away.
    /// </summary>
    int nextSCUpdateFrame;
    int updateSCEveryXFrames = 30;

    int nextTextUpdateFrame;
    int updateTextEveryXFrames = 60;

    public float textOffset = 200f;

    void Start()
    {
        thePS = gameObject.particleSystem;
    }

    void Update()
    {
        if (capped == true)
        {        
            UpdateSize();
            UpdateParticles();

            if (Time.frameCount > nextSCUpdateFrame)
            {
                UpdateSphereColliderRadius();
                nextSCUpdateFrame = Time.frameCount + updateSCEveryXFrames;
            }

            if (Time.frameCount > nextTextUpdateFrame)
            {
                UpdateText();
                nextTextUpdateFrame = Time.frameCount + updateTextEveryXFrames;
            }

        }
    }
    
    void UpdateSize()
    {
        if (size >= 0)
        {
            // The rate can be negative. Size grows by rate × seconds, and at maxNodeSize it is
            // clamped and growth stops.
            float accumulationValue = accumulationRate * Time.deltaTime;
            size += accumulationValue;
            if (size > maxNodeSize)
            {
                accumulationRate = 0;
                size = maxNodeSize;
            }
        }
        // For example, size 2 with rate -5 over 0.5 s becomes -0.5. It is then set to 0 here.
        if (size < 0)
        {
            size = 0;
            Branch parent = parentBranch.GetComponent<Branch>();
            // The first time the size bottoms out under a negative rate, the rate is replaced by
            // the parent branch's size.
            if (accumulationRate < 0 && !adjustedAR)
            {
                accumulationRate = parent.size;
                adjustedAR = true;
            }
            // Disconnects the subtree once, when the parent branch's size has also reached 0.
            if ((parent.size == 0) && !disconnected)
            {
                Disconnect();
                disconnected = true;
            }
        }
    }

    void UpdateParticles()
    {
        if (!thePS.isPlaying)
        {
            thePS.Play();
        }
        
        float emitterSize = size * emitterSizeRatio;
        float emitterVolume = (4f/3) * Mathf.PI * sc.radius;

        // Only the shortfall against the current particle count is emitted, and none when the
        // count is already at or above the target. For example, radius 10 gives 4/3·π·10 ≈ 41.9,
        // times 0.25 ≈ 10.5, so the target is 10 particles.
        int emitAmount = Mathf.FloorToInt(emitterVolume * sizeToPSystemSize) - gameObject.particleSystem.particleCount;
        for (int i = 0; i < emitAmount; i++)
        {
            Vector3 velocity = Random.onUnitSphere * emitterSize;

            // Emit's first two arguments are position and velocity. Each particle therefore starts
            // at a random point on a sphere of radius emitterSize, with no velocity, and lives for
            // 30 seconds.
            thePS.Emit(velocity, Vector3.zero, individualParticleSize, 30, individualParticleColor);
        }
    }

    void UpdateText()
    {
        // On a 1024-pixel-wide screen this is 32. The label then sits 64 + 64 + radius + 50 + 200
        // above the node.
        int fontSize = Mathf.RoundToInt(Screen.width / 32f);
        int textLines = 2;
        float lineSpacing = 1f;

        float relativeYPosition = (fontSize * textLines) + ((fontSize * lineSpacing) * textLines) + sc.radius + arbitraryTextYOffset;
        Vector3 textPosition = new Vector3(this.transform.position.x, this.transform.position.y + relativeYPosition + textOffset, this.transform.position.z);

        float size_f = Mathf.Round(size);
        // The rate is rounded to one decimal place, so 2.345 becomes 23.45, rounds to 23, and ends
        // as 2.3.
        float accumulationRate_f = Mathf.Round(accumulationRate * 10);
        accumulationRate_f /= 10;

        string color = colorToHexString(textColor);
        string endColor = "</color>";
        
        string plusChar = "+";
        // Negative rates already print their own minus sign, so the plus sign is added only for
        // zero or positive rates.
        if (accumulationRate_f < 0f) {
            plusChar = string.Empty;
        }
        
        string stringValue = color + size_f.ToString() + "\n" + plusChar + accumulationRate_f.ToString() + endColor;

        // The label is created lazily and hidden on this first call. With displayText on, it
        // appears at the next refresh, 60 frames later.
        if (textObject == null)
        {
            textObject = (GameObject)Instantiate(nodeTextPrefab, textPosition, Quaternion.identity);
            textObject.transform.parent = transform;
            
            tm = textObject.GetComponent<TextMesh>();
            tm.fontSize = fontSize;
            tm.characterSize = fontSize;
            tm.lineSpacing = lineSpacing;
            
            tm.text = stringValue;
            
            textObject.SetActive(false);

        }
        else
        {
            if (displayText)
            {
                textObject.SetActive(true);

                tm.text = stringValue;
                
                Vector3 cameraPosition = Camera.main.transform.position;
                // The target's height is fixed at 1, so the label only turns about its vertical
                // axis and does not tilt toward the camera.
                Vector3 plainCameraPosition = new Vector3(cameraPosition.x, 1f, cameraPosition.z);
                
                textObject.transform.LookAt(plainCameraPosition);
                
                Vector3 textEuler = textObject.transform.eulerAngles;
                // Adding 180° of yaw turns the text mesh's readable face toward the camera.
                Vector3 correctedTextEuler = new Vector3(textEuler.x, textEuler.y + 180, textEuler.z);
                // Two rotations are never more than 180° apart, so a 360° step always lands
                // exactly on the corrected rotation.
                textObject.transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(correctedTextEuler), 360f);
                
                
            } else {

                textObject.SetActive(false);

            }
        }
        // The position is reapplied on every refresh, so the label follows changes in size,
        // collider radius and screen width.
        textObject.transform.position = textPosition;
    }

    /// <summary>
    /// Each channel is written as two hex digits from 00 to ff.
    /// </summary>
    string colorToHexString(Color c)
    {
        string start = "<color=#";
        string end = ">";

        // The channels are 0–1 floats, and the Color32 argument is converted to Color implicitly.
        // Color32(255, 128, 0, 255) gives "<color=#ff8000ff>", with alpha as the last pair.
        string r = Mathf.RoundToInt(c.r * 255f).ToString("x2");
        string g = Mathf.RoundToInt(c.g * 255f).ToString("x2");
        string b = Mathf.RoundToInt(c.b * 255f).ToString("x2");
        string a = Mathf.RoundToInt(c.a * 255f).ToString("x2");

        string hex = r + g + b + a;

        return start + hex + end;
    }

    private string FFMaybe(string s)
    {
        if (float.Parse(s) == 100)
        {
            return "ff";
        }
        else
        {
            return s;
        }
    }

    public void UpdateValues(float givenAmount)
    {
        print("UPDATE VALUES IN NODE.CS CALLED");
        print("givenAmount is " + givenAmount);
        // Adds to the rate rather than replacing it. A negative amount slows or reverses growth.
        if (!disconnected)
        {
            accumulationRate += givenAmount;
        }
    }
    
    public void Disconnect()
    {
        // Leaf nodes never allocate childBranches, and neither do split-sized nodes beyond
        // maxNodeDistance. This check covers both cases.
        if (childBranches != null)
        {
            for (int i = 0; i < childBranches.Length; i++)
            {
                childBranches[i].GetComponent<Branch>().Disconnect();
            }
        }
        
        if (this.capped == true)
        {
            accumulationRate = 0;
        }
    }

    void UpdateSphereColliderRadius()
    {
        sc.radius = emitterSizeRatio * size;
    }

    public void InitNode(float givenSize, GameObject givenParent)
    {
        // With the default minimum of 0.1, this is 0.9.
        maxBranchProportion = 1f - minBranchProportion;
        
        size = givenSize;
        parentBranch = givenParent;
        
        // Decides only whether the node splits. For example, size 12 with minNodeSize 5 gives 2,
        // so it splits. Size 4 gives 0, so it becomes a leaf. The actual child count comes from
        // branchAmount.
        int splitAmount = Mathf.FloorToInt(size / minNodeSize);
        if (splitAmount >= maxSplits)
        {
            splitAmount = maxSplits;
        }
        
        // Random.value is in [0, 1], so this rounds to 2 or 3.
        int branchAmount = Mathf.RoundToInt(Random.value + 2);

        float distanceToCenter = Vector3.Distance(transform.position, networkCreatorPrefab.transform.position);

        if (splitAmount > 1)
        {
            capped = false;

            if (distanceToCenter < maxNodeDistance) 
            {
                // Changes the field, so the angle limits narrow per node. With 2 branches, max
                // becomes π/2 and min becomes π/6.
                maxAngleBetweenSplits /= branchAmount;
                minAngleBetweenSplits = maxAngleBetweenSplits / 3;
                float[] sizeProportions = new float[branchAmount];
                float[] currentAngles = new float[branchAmount];
                childBranches = new GameObject[branchAmount];

                if (branchAmount == 2)
                {
                    // The offsets are 0.2, 0.4, 0.6 or 0.8, so the first share is 0.3, 0.5, 0.7 or
                    // 0.9. The second takes the rest, and the two always sum to 1.
                    sizeProportions[0] = minBranchProportion + BinRandom(minBranchProportion, maxBranchProportion, 4);
                    sizeProportions[1] = 1f - sizeProportions[0];
                }
                if (branchAmount == 3)
                {
                    // The offsets are 0.0875 to 0.35, giving shares of 0.1875 to 0.45 each. The
                    // third share is whatever is left of 1, from 0.1 to 0.625.
                    sizeProportions[0] = minBranchProportion + BinRandom(minBranchProportion, maxBranchProportion / 2f, 4);
                    sizeProportions[1] = minBranchProportion + BinRandom(minBranchProportion, maxBranchProportion / 2f, 4);
                    sizeProportions[2] = 1f - (sizeProportions[0] + sizeProportions[1]);
                }

                for (int i = 0; i < branchAmount; i++)
                {
                    // The centres are spaced half a slice apart. For 2 branches they are π/4 and
                    // π/2. For 3 they are π/6, π/3 and π/2.
                    float centerAngle = (((Mathf.PI / branchAmount) / 2) + (i * (Mathf.PI / branchAmount) / 2));
                    float currentAngle = 0f;
                    bool nonDuplicate = false;
                    int tries = 0;
                    while (nonDuplicate == false)
                    {
                        // For 2 branches the offset is π/4, π/3, 5π/12 or π/2. It is given a
                        // random sign and added to the centre.
                        float newAngle = minAngleBetweenSplits + BinRandom(minAngleBetweenSplits, maxAngleBetweenSplits, 4); 
                        
                        float randomNeg = Random.value;
                        if (randomNeg < 0.5f) { newAngle = newAngle * -1f; }
                        
                        newAngle = newAngle + centerAngle;
                        // Unfilled slots still hold 0, so an angle of exactly 0 is also rejected.
                        // After 100 failed tries the loop gives up, and currentAngle stays 0.
                        nonDuplicate = FloatIsNonDuplicate(newAngle, currentAngles);
                        if (nonDuplicate)
                        {
                            currentAngle = newAngle;
                            currentAngles[i] = currentAngle;
                        }
                        tries++;

                        if (tries > 100)
                        {
                            print("UNABLE TO GENERATE NON DUPLICATE ANGLE FOR NEW BRANCH IN NODE.CS");
                            break;
                        }
                    }
                    // The child's yaw is the node's yaw minus 90° plus the chosen angle, measured
                    // in degrees.
                    Vector3 euler = new Vector3(0f, -90 + transform.eulerAngles.y + (currentAngle * Mathf.Rad2Deg), 0f);
                    GameObject newBranch = (GameObject)Instantiate(branchPrefab, transform.position, Quaternion.Euler(euler));
                    
                    childBranches[i] = newBranch;
                    
                    newBranch.transform.parent = transform;
                    
                    // The length is 1500, 2000, 2500 or 3000 with the defaults. Each child
                    // receives its own share of this node's size.
                    float currentLength = minNodeSpace + BinRandom(minNodeSpace, maxNodeSpace, 4);
                    newBranch.GetComponent<Branch>().InitBranch(currentLength, sizeProportions[i] * size, gameObject);
                }
            }
        }

        if (splitAmount <= 1)
        {
            // The rate is seeded from the parent branch. The collider radius uses the same formula
            // as UpdateSphereColliderRadius.
            Capped = true;
            
            accumulationRate = parentBranch.GetComponent<Branch>().getSize();
            
            sc = gameObject.AddComponent<SphereCollider>();
            sc.center = Vector3.zero;
            sc.radius = size * emitterSizeRatio;

            // The Arbiter is looked up by GameObject name. Each leaf adds one to its nodeCount.
            GameObject go = GameObject.Find("Arbiter");
            arbiter = go.GetComponent<Arbiter>();
            arbiter.nodeCount++;
        }

        worldPosition = this.transform.position;
    }

    public bool FloatIsNonDuplicate(float givenFloat, float [] givenFloatArray)
    {
        bool nonDuplicate = true;
        // Uses exact float equality and stops at the first match. An empty array returns true.
        for (int i = 0; i < givenFloatArray.Length; i++)
        {
            if (givenFloat == givenFloatArray[i])
            {
                nonDuplicate = false;
                break;
            }
        }
        return nonDuplicate;
    }

    /// <summary>
    /// Works the same way as NetworkCreator.BinRandom. It returns a bin edge counted from zero, so
    /// callers add the minimum themselves.
    /// </summary>
    public float BinRandom(float minValue, float maxValue, int binCount)
    {
        float binSize = (maxValue - minValue) / binCount;
        float[] bins = new float[binCount];

        for (int i = 0; i < bins.Length; i++)
        {
            bins[i] = (i * binSize) + binSize;
        }

        float normalRandomVal = (maxValue - minValue) * Random.value;
        for (int i = 0; i < bins.Length; i++)
        {
            float posOffset = normalRandomVal - bins[i];
            if (posOffset <= 0)
            {
                return bins[i];
            }
        }
        return minValue;
    }
    
    public float AccumulationRate { get { return accumulationRate; } set { accumulationRate = value; } }
    public bool Capped { get { return capped; } set { capped = value; } }
}
