/*
 * Finds blocks that have lost support after removals or changes and turns them into falling
 * blocks, spreading the work over frames in a coroutine. Block events fill two queues: stability-0
 * neighbours of a removed block go to an isolation flood fill, and other candidates go to a
 * load-versus-support test. Each coroutine step first runs ProcessCollapses, then drains both
 * queues, merging every failing group into collapsePositions. The next step's ProcessCollapses
 * turns those positions into falling blocks. Initialize must run first, since the Awake call
 * inside it creates every queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class PhysicsCalculator
{
    private WorldAccess world;
    private MonoBehaviour monoBehaviour;
    private BlockChangeTracker changeTracker;
    private PhysicsCalculator.ChunkPhysicsState chunkState;
    private PhysicsCalculator.BlockPhysicsState blockState;
    /// <summary>
    /// Positions judged to fall, waiting for ProcessCollapses; they are written and drained under a
    /// lock on the set itself.
    /// </summary>
    private HashSet<Vector3i> collapsePositions;
    /// <summary>
    /// Positions to test for overload in physicsStability. New entries are dropped rather than
    /// queued once it holds maxStabilityQueue.
    /// </summary>
    private Queue<Vector3i> stabilityQueue;
    /// <summary>
    /// Neighbours of removed blocks that report stability 0, waiting to be flood-filled; this queue
    /// has no size cap.
    /// </summary>
    private Queue<Vector3i> isolationQueue;
    private Queue<PhysicsCalculator.FallingBlockRequest> fallingQueue;
    private Queue<PhysicsCalculator.BlockPhysicsTask> taskQueue;
    /// <summary>
    /// One set per stability value 0 to 14, created in Awake and only ever added to, by
    /// GetLowerLevel.
    /// </summary>
    private HashSet<Vector3i>[] stabilityLevels;
    /// <summary>
    /// The three lists below record the last physicsStability call: each weighed layer's positions,
    /// one colour per position, and the stability-15 positions it met. They are cleared when that
    /// call starts.
    /// </summary>
    private List<Vector3i> listHashSet;
    private List<Color> listColor;
    private List<Vector3i> listBlockSkipping;
    /// <summary>
    /// Upper bound on the number of layers physicsStability weighs before returning with no result.
    /// </summary>
    public int maxIterations = 20;
    public float stabilityScale = 1f;
    public float damping = 0.5f;
    public float maxFallDistance = 5f;
    public float connectionRange = 2f;
    public float collapseDelay = 5f;
    public int maxQueuedUpdates = 12;
    public float blockCheckInterval = 0.5f;
    [Range(0.0f, 2f)]
    public float updateDelaySeconds = 0.1f;
    /// <summary>
    /// A flood fill that reaches this many blocks stops and reports nothing, so no part of that
    /// group is collapsed.
    /// </summary>
    [Range(10f, 10000f)]
    public int maxIsolatedBlocks = 1000;
    [Range(10f, 1000f)]
    public int maxStabilityQueue = 200;
    /// <summary>
    /// Per-step time limit. The iterator restarts its stopwatch before ProcessCollapses, so
    /// collapse work counts against the same budget as the queue loops. Checks run between items,
    /// so a step can overrun by one item's cost.
    /// </summary>
    [Range(100f, 10000f)]
    public int timeBudgetMicroseconds = 10000;
    /// <summary>
    /// Order matters: Awake allocates the queues that block events and the coroutine use, and the
    /// coroutine starts only once world and monoBehaviour are set.
    /// </summary>
    public void Initialize(MonoBehaviour _monoBeavhiour, WorldAccess _world)
    {
        this.world = _world;
        this.changeTracker = new BlockChangeTracker(_world);
        this.Awake();
        this.monoBehaviour = _monoBeavhiour;
        this.monoBehaviour.StartCoroutine(this.UpdatePhysicsIterator());
    }
    ~PhysicsCalculator()
    {
    }
    public void OnChunksLoaded(List<Chunk> _chunks)
    {
    }
    public void OnChunkLoaded(Chunk _chunk)
    {
    }
    public void OnChunkUnloaded(Chunk _chunk)
    {
    }
    /// <summary>
    /// Records the removal, then looks at each neighbour with a non-zero block type. Stability 0
    /// sends it to isolationQueue with no cap. Stability 1 to 14 sends it to stabilityQueue while
    /// that holds fewer than maxStabilityQueue. Stability 15 leaves it alone.
    /// </summary>
    public void OnBlockRemoved(int _worldX, int _worldY, int _worldZ)
    {
        this.changeTracker.RecordRemoval(new Vector3i(_worldX, _worldY, _worldZ));
        Vector3i position = new Vector3i(_worldX, _worldY, _worldZ);
        foreach (Vector3i curPosition in Vector3i.AllDirections)
        {
            Vector3i neighbor = position + curPosition;
            BlockValue block = this.world.GetBlock(neighbor);
            if (block.type != 0)
            {
                int stability = this.world.GetStability(neighbor);
                if (stability == 0)
                    this.isolationQueue.Enqueue(neighbor);
                else if (stability < 15 && this.stabilityQueue.Count < this.maxStabilityQueue)
                    this.stabilityQueue.Enqueue(neighbor);
            }
        }
    }
    /// <summary>
    /// Queues the changed block itself, not its neighbours; the change is recorded even when the
    /// full queue drops it.
    /// </summary>
    public void OnBlockChanged(int _worldX, int _worldY, int _worldZ, BlockValue _blockValue)
    {
        this.changeTracker.RecordChange(new Vector3i(_worldX, _worldY, _worldZ), _blockValue);
        if (this.stabilityQueue.Count >= this.maxStabilityQueue)
            return;
        this.stabilityQueue.Enqueue(new Vector3i(_worldX, _worldY, _worldZ));
    }
    /// <summary>
    /// Breadth-first flood fill through non-zero-type blocks reachable from startPosition by
    /// AllDirections steps. Returns every reached position including the start, or null as soon as
    /// the count reaches maxIsolatedBlocks. For example, with the default 1000, a group of 999
    /// blocks is returned and a group of 1000 is not.
    /// </summary>
    private List<Vector3i> physicsIsolation(Vector3i startPosition)
    {
        HashSet<Vector3i> visited = new HashSet<Vector3i>();
        Queue<Vector3i> pending = new Queue<Vector3i>();
        pending.Enqueue(startPosition);
        visited.Add(startPosition);
        while (pending.Any<Vector3i>())
        {
            Vector3i curPosition = pending.Dequeue();
            foreach (Vector3i intVector3 in Vector3i.AllDirections)
            {
                Vector3i neighbor = curPosition + intVector3;
                BlockValue block = this.world.GetBlock(neighbor);
                if (block.type != 0 && !visited.Contains(neighbor))
                {
                    visited.Add(neighbor);
                    if (visited.Count >= this.maxIsolatedBlocks)
                        return null;
                    pending.Enqueue(neighbor);
                }
            }
        }
        return visited.Distinct<Vector3i>().ToList<Vector3i>();
    }

    /// <summary>
    /// Weighs growing layers around startPosition. Each layer adds its blocks' material mass to a
    /// running total and gets its own support figure. That figure is anchoredStrength carried from
    /// earlier layers, plus joint strength to every stability-15 neighbour (which also raises
    /// anchoredStrength). Each newly reached neighbour with another positive stability adds 100000
    /// if it lies straight below, and its joint strength otherwise. Neighbours with stability 0
    /// count for nothing. Returns null when the start has stability 15, when a layer finds no new
    /// neighbours, or after maxIterations layers.
    /// </summary>
    private List<Vector3i> physicsStability(Vector3i startPosition)
    {
        List<Vector3i> result = null;
        this.listHashSet.Clear();
        this.listColor.Clear();
        this.listBlockSkipping.Clear();
        if (this.world.GetStability(startPosition) == 15)
        {
            this.listBlockSkipping.Add(startPosition);
            return null;
        }
        HashSet<Vector3i> visited = new HashSet<Vector3i>() { startPosition };
        Queue<Vector3i> currentLayer = new Queue<Vector3i>();
        currentLayer.Enqueue(startPosition);
        Queue<Vector3i> nextLayer = new Queue<Vector3i>();
        int anchoredStrength = 0;
        int totalMass = 0;
        for (int iteration = 0; iteration < this.maxIterations; ++iteration)
        {
            int supportStrength = anchoredStrength;
            foreach (Vector3i current in currentLayer)
            {
                BlockValue block1 = this.world.GetBlock(current);
                totalMass += Block.Blocks[block1.type].Material.Mass;
                foreach (Vector3i intVector3 in Vector3i.AllDirectionsShuffled)
                {
                    Vector3i friendPosition = current + intVector3;
                    int stability = this.world.GetStability(friendPosition);
                    if (stability == 15)
                    {
                        BlockValue block2 = this.world.GetBlock(friendPosition);
                        int strength = block1.GetJointStrength(block2);
                        supportStrength += strength;
                        anchoredStrength += strength;
                        this.listBlockSkipping.Add(friendPosition);
                    }
                    else if (stability > 0 && visited.Add(friendPosition))
                    {
                        nextLayer.Enqueue(friendPosition);
                        // A new neighbour straight below adds 100000, so a layer resting on such a
                        // block fails only when the cumulative mass exceeds that plus its other
                        // support.
                        if (intVector3.Equals(Vector3i.down))
                            supportStrength += 100000;
                        else
                            supportStrength += block1.GetJointStrength(this.world.GetBlock(friendPosition));
                    }
                }
            }
            this.listHashSet.AddRange(currentLayer);
            // The colour moves from blue to red as mass approaches support. Color.Lerp clamps the
            // ratio, so any overloaded layer is fully red.
            Color color = Color.Lerp(Color.blue, Color.red, (float)totalMass / (float)supportStrength);
            for (int index = 0; index < currentLayer.Count; ++index)
                this.listColor.Add(color);
            // Example: a start block of mass 10 whose only neighbour is a stability-15 block with
            // joint strength 4 has support 4 against mass 10. The first layer therefore fails, and
            // the result is just the start position.
            if (totalMass > supportStrength)
            {
                // visited already holds the next layer, found this round but not yet weighed, so
                // that layer is subtracted; the result is every layer weighed so far.
                result = visited.Except<Vector3i>(nextLayer).ToList<Vector3i>();
                break;
            }
            // No new supporting neighbour was found, so the structure held and result stays null.
            if (nextLayer.IsEmpty())
                break;
            currentLayer.Clear();
            foreach (Vector3i position in nextLayer)
                currentLayer.Enqueue(position);
            nextLayer.Clear();
        }
        return result;
    }
    /// <summary>
    /// Treats the stability of whichever element First returns as the level of the whole set.
    /// Collects, once each, neighbours one level higher and neighbours at the same level straight
    /// below. For each, it adds the joint strength from the block that reached it first, plus
    /// 100000 if it lies straight below.
    /// </summary>
    private HashSet<Vector3i> GetSupportLevel(HashSet<Vector3i> positions, out int supportStrength)
    {
        HashSet<Vector3i> listIntVector3HashSet = new HashSet<Vector3i>();
        supportStrength = 0;
        if (positions.IsEmpty<Vector3i>())
            return listIntVector3HashSet;
        int stability1 = this.world.GetStability(positions.First<Vector3i>());
        foreach (Vector3i current in positions)
        {
            BlockValue block1 = this.world.GetBlock(current);
            foreach (Vector3i intVector3 in Vector3i.AllDirectionsShuffled)
            {
                Vector3i neighbor = current + intVector3;
                int stability2 = this.world.GetStability(neighbor);
                if (stability2 == stability1 + 1 || stability2 == stability1 && intVector3.Equals(Vector3i.down))
                {
                    if (listIntVector3HashSet.Add(neighbor))
                    {
                        BlockValue block2 = this.world.GetBlock(neighbor);
                        supportStrength += block1.GetJointStrength(block2);
                        if (intVector3.Equals(Vector3i.down))
                            supportStrength += 100000;
                    }
                }
            }
        }
        return listIntVector3HashSet;
    }
    /// <summary>
    /// Returns neighbours exactly one stability level below that of the set's first element. As it
    /// goes, it adds both those and same-level neighbours to the matching stabilityLevels set.
    /// </summary>
    private HashSet<Vector3i> GetLowerLevel(HashSet<Vector3i> positions)
    {
        HashSet<Vector3i> stabilityLevelHashSet = new HashSet<Vector3i>();
        if (positions.IsEmpty<Vector3i>())
            return stabilityLevelHashSet;
        int stability = this.world.GetStability(positions.First<Vector3i>());
        foreach (Vector3i position in positions)
        {
            foreach (Vector3i intVector3 in Vector3i.AllDirectionsShuffled)
            {
                Vector3i neighbor = position + intVector3;
                int level = this.world.GetStability(neighbor);
                if (level == stability - 1)
                {
                    stabilityLevelHashSet.Add(neighbor);
                    this.stabilityLevels[level].Add(neighbor);
                }
                if (level == stability)
                    this.stabilityLevels[level].Add(neighbor);
            }
        }
        return stabilityLevelHashSet;
    }
    private int getMassSum(HashSet<Vector3i> positions)
    {
        int num = 0;
        if (positions.IsEmpty<Vector3i>())
            return num;
        HashSet<Vector3i> currentLevel = positions;
        HashSet<Vector3i> lowerLevel;
        for (; currentLevel.Any<Vector3i>(); currentLevel = lowerLevel)
        {
            lowerLevel = this.GetLowerLevel(currentLevel);
            num += this.getMassSum(lowerLevel);
        }
        return num;
    }
    private int getMassSum(IEnumerable<Vector3i> positions)
    {
        return positions.Sum<Vector3i>(new Func<Vector3i, int>(this.GetBlockMass));
    }
    /// <summary>
    /// Highest stability among the AllDirections neighbours; int.MinValue if that list is empty.
    /// </summary>
    private int GetMaxNeighborStability(Vector3i position)
    {
        int num = int.MinValue;
        foreach (Vector3i curPosition in Vector3i.AllDirections)
        {
            int stability = this.world.GetStability(position + curPosition);
            if (stability > num)
                num = stability;
        }
        return num;
    }
    /// <summary>
    /// Locks the set because ProcessCollapses removes from it under the same lock.
    /// </summary>
    private void unionWithHashSetPositions(IList<Vector3i> positions)
    {
        lock (this.collapsePositions)
            this.collapsePositions.UnionWith(positions);
    }
    private PhysicsCalculator.FallingBlockRequest CreateFallingRequest(PhysicsCalculator.BlockPhysicsTask task)
    {
        return new PhysicsCalculator.FallingBlockRequest() { position = task.position };
    }
    private PhysicsCalculator.BlockPhysicsTask CreateTask(Vector3i position)
    {
        PhysicsCalculator.BlockPhysicsTask task = new PhysicsCalculator.BlockPhysicsTask(this.world, position);
        return task;
    }
    /// <summary>
    /// Unity does not call this, since this class is not a MonoBehaviour; Initialize calls it.
    /// </summary>
    protected void Awake()
    {
        this.stabilityLevels = new HashSet<Vector3i>[15];
        for (int index = 0; index < 15; ++index)
            this.stabilityLevels[index] = new HashSet<Vector3i>();
        this.collapsePositions = new HashSet<Vector3i>();
        this.stabilityQueue = new Queue<Vector3i>();
        this.isolationQueue = new Queue<Vector3i>();
        this.fallingQueue = new Queue<PhysicsCalculator.FallingBlockRequest>();
        this.taskQueue = new Queue<PhysicsCalculator.BlockPhysicsTask>();
        this.listHashSet = new List<Vector3i>();
        this.listColor = new List<Color>();
        this.listBlockSkipping = new List<Vector3i>();
    }
    protected void Start()
    {
    }
    protected IEnumerator UpdatePhysicsIterator()
    {
        PhysicsCalculator.PhysicsIterator iterator = new PhysicsCalculator.PhysicsIterator(this);
        return iterator;
    }
    /// <summary>
    /// Moves work through three stages in order: collapse positions become tasks, tasks become
    /// falling requests, and requests become falling blocks. The first two stages stop when the
    /// timer passes timeBudgetMicroseconds, leaving the rest queued for a later step. The last
    /// stage runs only if budget remains, and then it handles the whole falling queue at once.
    /// </summary>
    private void ProcessCollapses()
    {
        if (this.collapsePositions.IsEmpty<Vector3i>() && this.taskQueue.IsEmpty<PhysicsCalculator.BlockPhysicsTask>() && this.fallingQueue.IsEmpty<PhysicsCalculator.FallingBlockRequest>())
            return;
        using (Timer timer = new Timer(string.Empty))
        {
            while (this.collapsePositions.Any<Vector3i>() && timer.ElapsedMicroseconds < this.timeBudgetMicroseconds)
            {
                // The lock is taken per position, so other writers can add between items.
                lock (this.collapsePositions)
                {
                    Vector3i targetBlockPos = this.collapsePositions.First<Vector3i>();
                    this.collapsePositions.Remove(targetBlockPos);
                    PhysicsCalculator.BlockPhysicsTask task = this.CreateTask(targetBlockPos);
                    if (task != null)
                        this.taskQueue.Enqueue(task);
                }
            }
            while (this.taskQueue.Any<PhysicsCalculator.BlockPhysicsTask>() && timer.ElapsedMicroseconds < this.timeBudgetMicroseconds)
            {
                PhysicsCalculator.BlockPhysicsTask _stability = this.taskQueue.Dequeue();
                PhysicsCalculator.FallingBlockRequest request = this.CreateFallingRequest(_stability);
                this.fallingQueue.Enqueue(request);
            }
            if (!this.fallingQueue.Any<PhysicsCalculator.FallingBlockRequest>() || timer.ElapsedMicroseconds >= this.timeBudgetMicroseconds)
                return;
            foreach (PhysicsCalculator.FallingBlockRequest request in this.fallingQueue)
            {
                if (this.world.GetBlock(request.position).type != 0)
                    this.world.AddFallingBlock(request.position.x, request.position.y, request.position.z, false);
            }
            this.fallingQueue.Clear();
        }
    }

    private void Shutdown()
    {
    }

    private int GetBlockMass(Vector3i position)
    {
        return Block.Blocks[this.world.GetBlock(position).type].Material.Mass;
    }

    public class StabilityBounds
    {
        public readonly int MinX;
        public readonly int MaxX;
        public readonly int MinY;
        public readonly int MaxY;
        public readonly int MinZ;
        public readonly int MaxZ;

        public StabilityBounds(int minX, int maxX, int minY, int maxY, int minZ, int maxZ)
        {
            this.MinX = minX;
            this.MaxX = maxX;
            this.MinY = minY;
            this.MaxY = maxY;
            this.MinZ = minZ;
            this.MaxZ = maxZ;
        }
    }

    /// <summary>
    /// Coroutine written as a state machine: state 0 before the first step, 1 between steps, -1
    /// once finished. Each MoveNext runs one budgeted step and yields WaitForSeconds. It finishes
    /// when Application.isPlaying is false.
    /// </summary>
    public class PhysicsIterator : IDisposable, IEnumerator, IEnumerator<object>
    {
        internal MicroStopwatch stopwatch;
        internal Vector3i curPosition;
        internal List<Vector3i> isolatedPositions;
        internal Vector3i stabilityPosition;
        internal List<Vector3i> stabilityResult;
        internal int state;
        internal object currentValue;
        internal PhysicsCalculator physicsCalculator;

        public PhysicsIterator(PhysicsCalculator _sp)
        {
            this.physicsCalculator = _sp;
            this.stopwatch = MicroStopwatch.StartNew();
        }

        public bool MoveNext()
        {
            int previousState = this.state;
            // State is set to -1 before the step, so an exception inside the step leaves the
            // iterator finished.
            this.state = -1;
            switch (previousState)
            {
                case 0:
                    break;
                case 1:
                    break;
                default:
                    return false;
            }

            if (UnityEngine.Application.isPlaying)
            {
                this.stopwatch.Restart();
                this.physicsCalculator.ProcessCollapses();
                // Isolation groups are handled before stability checks. Both loops share the
                // stopwatch, which already includes ProcessCollapses time, and positions left over
                // wait for later steps.
                while (this.stopwatch.ElapsedMicroseconds < this.physicsCalculator.timeBudgetMicroseconds && this.physicsCalculator.isolationQueue.Any<Vector3i>())
                {
                    this.curPosition = this.physicsCalculator.isolationQueue.Dequeue();
                    this.isolatedPositions = this.physicsCalculator.physicsIsolation(this.curPosition);
                    if (this.isolatedPositions != null)
                        this.physicsCalculator.unionWithHashSetPositions(this.isolatedPositions);
                }
                while (this.stopwatch.ElapsedMicroseconds < this.physicsCalculator.timeBudgetMicroseconds && this.physicsCalculator.stabilityQueue.Any<Vector3i>())
                {
                    this.stabilityPosition = this.physicsCalculator.stabilityQueue.Dequeue();
                    this.stabilityResult = this.physicsCalculator.physicsStability(this.stabilityPosition);
                    if (this.stabilityResult != null)
                        this.physicsCalculator.unionWithHashSetPositions(this.stabilityResult);
                }
                this.stopwatch.Stop();
                this.currentValue = new WaitForSeconds(this.physicsCalculator.updateDelaySeconds);
                this.state = 1;
                return true;
            }
            this.state = -1;
            return false;
        }

        /// <summary>
        /// Marks the iterator finished, so later MoveNext calls return false.
        /// </summary>
        public void Dispose() => this.state = -1;

        public void Reset() => throw new NotSupportedException();

        public object Current
        {
            get => this.currentValue;
        }
    }

    public class FallingBlockRequest
    {
        public Vector3i position;
    }

    public class BlockPhysicsTask
    {
        public Vector3i position;

        public BlockPhysicsTask(WorldAccess _world, Vector3i _pos) => this.position = _pos;

    }

    public class ChunkPhysicsState
    {
    }

    public class BlockPhysicsState
    {
    }
}
