/*
 * Runs a stress analysis of the enabled CollapseKit elements on a pool thread and applies its
 * verdicts on the main thread. Update copies each element's position, mass, load limit and lock
 * flag into a Snapshot, with relations as index arrays, then queues PerfomAnalysis with a
 * JobState. The job steps linked elements as point masses on nonlinear springs for three simulated
 * seconds. It adds overloaded elements to DestructionQueue and members of groups without a Locked
 * element to SeparationQueue. Update drains both queues under their locks, and a changed element
 * count replaces the job.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

public class CollapseKitController : MonoBehaviour
{
    /// <summary>
    /// Shared with the running job; null means there is none. Replacing it leaves the old job with
    /// its own JobState, whose queues are no longer drained.
    /// </summary>
    private JobState jobState;

    public float elasticityCoefficient = 1.0f;
    public float naiveDrag = 0.01f;

    public Snapshot SnapshotForDebuggingPurposes
    {
        get
        {
            return jobState == null ? null : jobState.Snapshot;
        }
    }

    void Update()
    {
        // Create a new snapshot to send to the job thread, if it's outdated.
        int count = CollapseKitElement.AllElements.Count;
        // && binds tighter than ||: rebuild when there is no job, or when the count changed and is
        // above zero. Ten elements in the snapshot and nine now means a rebuild; a drop to zero
        // keeps the old job.
        bool createNewSnapshot = jobState == null
                              || jobState.Snapshot.elementSnapshots.Length != count && count > 0;

        // Disable the old job thread on snapshot update, if it's present.
        bool hadJobThread = jobState != null;
        if(createNewSnapshot && hadJobThread)
        {
            StopAnalysis();
        }

        if(createNewSnapshot)
        {
            Snapshot snap = new Snapshot();
            snap.fixedDeltaTime = Time.fixedDeltaTime;

            snap.elasticityCoefficient = elasticityCoefficient;
            snap.naiveDrag = naiveDrag;
            // Stored as the velocity change per step: (0, -9.81, 0) with a 0.02 s step gives (0,
            // -0.1962, 0).
            snap.gravity = Physics.gravity * Time.fixedDeltaTime;

            // Gather all CollapseKitElement snapshots.
            var unityElements = new CollapseKitElement[count];
            // Each element's position in this array becomes its index for this snapshot. The order
            // follows the set's enumeration, so the same element can get another index in a later
            // snapshot.
            CollapseKitElement.AllElements.CopyTo(unityElements);
            var elementSnapshots = snap.elementSnapshots
                                 = new ElementSnapshot[count];
            for(int i = 0; i < count; i++)
            {
                // Unity objects are read here on the main thread; the job only reads the copied
                // values.
                elementSnapshots[i] = ElementSnapshot.Create(
                    unityElements[i],
                    unityElements[i].rigidbody,
                    unityElements[i].transform
                );
            }

            // Combine relations to `int` indexing rather than Object references.
            var indexingByElement = new Dictionary<CollapseKitElement, int>();
            for(int i = 0; i < count; i++)
            {
                indexingByElement[unityElements[i]] = i;
            }
            var relationsByIndex = snap.relationsByElementIndex
                                 = new int[elementSnapshots.Length][];
            var indicesThisIteration = new List<int>();
            for(int i = 0; i < count; i++)
            {
                indicesThisIteration.Clear();
                relationsByIndex[i] = new int[unityElements[i].relations.Length];
                for(int k = 0; k < unityElements[i].relations.Length; k++)
                {
                    var element = unityElements[i].relations[k];
                    int indexing;
                    // Only AllElements receive an index, so a relation to an element that is not
                    // enabled is left out.
                    if(element != null && indexingByElement.TryGetValue(element, out indexing))
                    {
                        indicesThisIteration.Add(indexing);
                    }
                }
                relationsByIndex[i] = indicesThisIteration.ToArray();
            }

            jobState = new JobState(snap);
            ThreadPool.QueueUserWorkItem(PerfomAnalysis, jobState);
        }
        if(jobState == null)
        {
            return;
        }
        // Indices in both queues refer to jobState.Snapshot, the same snapshot the job works on.
        lock(jobState.DestructionQueue)
        {
            foreach(var elementIndexing in jobState.DestructionQueue)
            {
                var elementSnapshot = jobState.Snapshot.elementSnapshots[elementIndexing];
                // OnCrush and OnSeparate disable the element, which removes it from AllElements,
                // so the next Update sees a new count and starts a fresh job.
                elementSnapshot.UnityElement.OnCrush();
            }
            jobState.DestructionQueue.Clear();
        }
        lock(jobState.SeparationQueue)
        {
            foreach(var elementIndexing in jobState.SeparationQueue)
            {
                var elementSnapshot= jobState.Snapshot.elementSnapshots[elementIndexing];
                elementSnapshot.UnityElement.OnSeparate();
            }
            jobState.SeparationQueue.Clear();
        }
    }

    void StopAnalysis()
    {
        if(jobState != null)
        {
            // The job reads IsLive only in its flood-fill loops, so those loops stop while its
            // other per-step work continues into queues no Update reads.
            jobState.IsLive = false;
            jobState = null;
        }
    }

    void OnDisable()
    {
        StopAnalysis();
    }
    
    /// <summary>
    /// With limit 32 and pause 8, any check after more than 32 ms of work sleeps 8 ms and restarts
    /// the timer, so the pool thread works in bursts.
    /// </summary>
    private static void PauseIfStopwatchExceedsLimit(Stopwatch stopwatch, int timeLimit, int pauseDuration)
    {
        bool stalling = stopwatch.ElapsedMilliseconds > timeLimit;
        if(stalling)
        {
            Thread.Sleep(pauseDuration);
            stopwatch.Reset();
            stopwatch.Start();
        }
    }

    /// <summary>
    /// Plain copies taken on the main thread; UnityElement is kept only so Update can call back
    /// into it.
    /// </summary>
    public class ElementSnapshot
    {
        public CollapseKitElement UnityElement { get; private set; }
        public bool Locked { get; private set; }
        public float MaximumLoad { get; private set; }
        public float Mass { get; private set; }
        public Vector3 Position { get; private set; }

        public static ElementSnapshot Create(CollapseKitElement unityElement, Rigidbody rigidbody, Transform transform)
        {
            ElementSnapshot snapshot = new ElementSnapshot()
            {
                UnityElement = unityElement,
                Locked = unityElement.Locked,
                MaximumLoad = unityElement.maximumLoad,
                Mass = rigidbody.mass,
                Position = transform.position,
            };
            return snapshot;
        }
    }

    /// <summary>
    /// elementSnapshots[i] and relationsByElementIndex[i] describe the same element; each relation
    /// entry is an index into elementSnapshots.
    /// </summary>
    public class Snapshot
    {
        public float fixedDeltaTime;

        public float elasticityCoefficient;
        public float naiveDrag;
        public Vector3 gravity;
        
        public ElementSnapshot[] elementSnapshots;
        public int[][] relationsByElementIndex;
    }
    
    /// <summary>
    /// One link. After PerfomAnalysis orders it, indexOne &lt;= indexTwo, and delta holds the rest
    /// offset from element indexOne to element indexTwo.
    /// </summary>
    public struct Pairing
    {
        public int indexOne;
        public int indexTwo;

        public Vector3 delta;
        
        /// <summary>
        /// For indices below 65536, each ordered pair has its own hash. Equals is the default
        /// struct comparison of all three fields, delta included, which is still zero while pairs
        /// are deduplicated.
        /// </summary>
        public override int GetHashCode()
        {
            return indexOne << 16 | indexTwo;
        }
    }
    
    /// <summary>
    /// Shared by Update and one job. Each queue is a set of element indices that both sides lock
    /// while reading or writing it.
    /// </summary>
    private class JobState
    {
        public JobState(Snapshot snapshot)
        {
            IsLive = true;
            Snapshot = snapshot;
            DestructionQueue = new HashSet<int>();
            SeparationQueue = new HashSet<int>();
        }

        public bool IsLive { get; set; }
        public Snapshot Snapshot { get; private set; }
        public HashSet<int> DestructionQueue { get; private set; }
        public HashSet<int> SeparationQueue { get; private set; }
    }

    private static void PerfomAnalysis(System.Object _state)
    {
        bool multithreaded = true;
        
        var state = (JobState)_state;
        var snap = state.Snapshot;
        int elementCount = snap.elementSnapshots.Length;
        
        // Gather element kinematic states.
        Vector3[] positions = new Vector3[elementCount];
        float[] masses = new float[elementCount];
        for(int i = 0; i < elementCount; i++)
        {
            var elementSnapshot = snap.elementSnapshots[i];
            positions[i] = elementSnapshot.Position;
            masses[i] = elementSnapshot.Mass;
        }

        // Define a universal structure for the expected neighbor position for a given element.
        var stopwatch = new Stopwatch();
        stopwatch.Start();
        var uniquePairings = new HashSet<Pairing>();
        // Each link is stored in ascending order, so a relation listed from both ends counts once:
        // 5→3 and 3→5 both become (3, 5).
        for(int elementIndexing = 0; elementIndexing < elementCount; elementIndexing++)
        {
            int[] relationsOfElement = snap.relationsByElementIndex[elementIndexing];
            foreach(var otherIndexing in relationsOfElement)
            {
                var pairing = new Pairing();
                pairing.indexOne = elementIndexing;
                pairing.indexTwo = otherIndexing;
                if(pairing.indexOne > pairing.indexTwo)
                {
                    int z = pairing.indexTwo;
                    pairing.indexTwo = pairing.indexOne;
                    pairing.indexOne = z;
                }
                uniquePairings.Add(pairing);
            }
            if(multithreaded)
            {
                PauseIfStopwatchExceedsLimit(stopwatch, 32, 8);
            }
        }

        Pairing[] pairings = new Pairing[uniquePairings.Count];
        uniquePairings.CopyTo(pairings);

        for(int pairingIndex = 0; pairingIndex < pairings.Length; pairingIndex++)
        {
            int indexOne = pairings[pairingIndex].indexOne;
            int indexTwo = pairings[pairingIndex].indexTwo;
            
            // Rest offsets come from the snapshot positions, so links start unstretched and loads
            // begin at zero.
            pairings[pairingIndex].delta = positions[indexTwo] - positions[indexOne];
        }

        Vector3[] velocities = new Vector3[elementCount];
        Vector3[] forces = new Vector3[elementCount];
        float[] loads = new float[elementCount];

        var separationSet = new HashSet<int>();
        var frontierSet = new HashSet<int>();
        var frontierQueue = new Queue<int>();
        var groupSet = new HashSet<int>();

        // Runs about 3 / fixedDeltaTime steps: 150 with a 0.02 s step.
        for(float time = 0.0f; time < 3.0f; time += snap.fixedDeltaTime)
        {
            // Now, attempt to solve the simulation.

            // Start by applying gravity to everything.
            for(int elementIndexing = 0; elementIndexing < elementCount; elementIndexing++)
            {
                // Locked elements gain velocity too, but they never move, since the motion step
                // skips them.
                velocities[elementIndexing] += snap.gravity;
            }
            
            // Reset loads and forces.
            for(int elementIndexing = 0; elementIndexing < elementCount; elementIndexing++)
            {
                loads[elementIndexing] = 0.0f;
                forces[elementIndexing] = Vector3.zero;
            }

            // Apply link forces.
            for(int pairingIndex = 0; pairingIndex < pairings.Length; pairingIndex++)
            {
                int indexOne = pairings[pairingIndex].indexOne;
                int indexTwo = pairings[pairingIndex].indexTwo;
                var desiredDelta = pairings[pairingIndex].delta;
                var actualDelta = positions[indexTwo] - positions[indexOne];
                var extensionVector = actualDelta - desiredDelta;
                var extensionMagnitude = extensionVector.magnitude;
                // Stiffening spring: with coefficient 1, an extension of 0.5 gives 0.5 + 0.125 =
                // 0.625.
                float loadMagnitude
                    = snap.elasticityCoefficient
                    * (extensionMagnitude + Mathf.Pow(extensionMagnitude, 3));
                var loadOne = loadMagnitude;
                // The forces pull the two ends in opposite directions, while an element's load is
                // the total magnitude of its link terms.
                var loadTwo = -loadMagnitude;
                loads[indexOne] += loadOne;
                loads[indexTwo] += loadMagnitude;
                // indexOne is pushed along the stretch and indexTwo against it, pulling the pair
                // back toward its rest offset. A zero extension normalizes to zero force.
                forces[indexOne] += extensionVector.normalized * loadOne;
                forces[indexTwo] += extensionVector.normalized * loadTwo;
            }
            
            // Assign velocities.
            for(int i = 0; i < elementCount; i++)
            {
                if(snap.elementSnapshots[i].Locked)
                {
                    continue;
                }
                // Explicit Euler step: velocity changes by force times step over the rigidbody
                // mass taken at snapshot time.
                velocities[i] += forces[i]
                               * snap.fixedDeltaTime
                               / masses[i];
            }
            
            var destructionSurvey = new HashSet<int>();
            for(int elementIndexing = 0; elementIndexing < elementCount; elementIndexing++)
            {
                // With the default maximumLoad of 100, a summed link load above 100 in any step
                // marks the element.
                bool destroyed = Mathf.Abs(loads[elementIndexing]) > snap.elementSnapshots[elementIndexing].MaximumLoad;
                if(destroyed)
                {
                    destructionSurvey.Add(elementIndexing);
                }
            }
            lock(state.DestructionQueue)
            {
                // Merged each step. The set holds one entry per index until Update drains it, and
                // later steps can add the index again.
                state.DestructionQueue.UnionWith(destructionSurvey);
            }

            // Flood fills every connected group; groups with no locked element collect in
            // separationSet for separation.
            separationSet.Clear();
            frontierSet.Clear();
            for(int indexing = 0; indexing < elementCount; indexing++)
            {
                frontierSet.Add(indexing);
            }
            // Every element starts unvisited; each pass takes one element, gathers all elements
            // reachable through pairings and removes them from the frontier. An element without
            // links forms a group by itself. The pairings never change during the job, so each
            // step finds the same groups.
            while(frontierSet.Count > 0 && state.IsLive)
            {
                // Gather the new connected group.
                frontierQueue.Clear();
                groupSet.Clear();

                // Get some random frontier element.
                int someOne = 0;
                foreach(int other in frontierSet)
                {
                    someOne = other;
                    break;
                }
                frontierQueue.Enqueue(someOne);
                groupSet.Add(someOne);

                while(frontierQueue.Count > 0 && state.IsLive)
                {
                    int elementIndexing = frontierQueue.Dequeue();
                    // Every dequeued element scans the whole pairing list, matching either end.
                    foreach(Pairing pairing in pairings)
                    {
                        if(pairing.indexOne == elementIndexing
                        && !groupSet.Contains(pairing.indexTwo))
                        {
                            frontierQueue.Enqueue(pairing.indexTwo);
                            groupSet.Add(pairing.indexTwo);
                        }
                        if(pairing.indexTwo == elementIndexing
                        && !groupSet.Contains(pairing.indexOne))
                        {
                            frontierQueue.Enqueue(pairing.indexOne);
                            groupSet.Add(pairing.indexOne);
                        }
                    }
                }

                bool isAnchored = false;
                foreach(int indexing in groupSet)
                {
                    isAnchored |= snap.elementSnapshots[indexing].Locked;
                }
                if(!isAnchored)
                {
                    separationSet.UnionWith(groupSet);
                }

                frontierSet.ExceptWith(groupSet);
                
                if(multithreaded)
                {
                    PauseIfStopwatchExceedsLimit(stopwatch, 32, 8);
                }
            }

            lock(state.SeparationQueue)
            {
                state.SeparationQueue.UnionWith(separationSet);
            }
            
            // Naive fluid drag:
            for(int elementIndexing = 0; elementIndexing < elementCount; elementIndexing++)
            {
                // With drag 0.01 and a 0.02 s step, each velocity is scaled by 0.9998.
                velocities[elementIndexing] *= 1.0f
                                             - (snap.naiveDrag * snap.fixedDeltaTime);
            }
            
            // Motion simulation.
            for(int i = 0; i < elementCount; i++)
            {
                if(snap.elementSnapshots[i].Locked)
                {
                    continue;
                }
                // Locked elements keep their snapshot positions throughout.
                positions[i] += velocities[i] * snap.fixedDeltaTime;
            }

            if(multithreaded)
            {
                PauseIfStopwatchExceedsLimit(stopwatch, 32, 8);
            }
        } // < /For timestep.

        stopwatch.Stop();
     }
}
