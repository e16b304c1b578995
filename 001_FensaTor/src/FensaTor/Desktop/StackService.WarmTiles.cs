using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    public static partial class StackService
    {
        /// <summary>
        /// Completes once one input of a stack job has its tiles in the cache, then counts it in
        /// warmedCount (shared by all inputs of the job).
        /// </summary>
        internal static Task<Unit> warmTile(TileService tiles, StackTypes.StackJob job, CancellationToken ct, FSharpRef<int> warmedCount, string artifactId)
        {
            WarmTilesStateMachine2 sm = default;
            sm.tiles = tiles;
            sm.job = job;
            sm.ct = ct;
            sm.warmedCount = warmedCount;
            sm.artifactId = artifactId;
            sm.Data.MethodBuilder = AsyncTaskMethodBuilder<Unit>.Create();
            sm.Data.MethodBuilder.Start(ref sm);
            return sm.Data.MethodBuilder.Task;
        }

        internal partial struct WarmTilesStateMachine2
        {
            public void MoveNext()
            {
                try
                {
                    if (ResumptionPoint == 0)
                    {
                        awaiter = tiles.BuildArtifact.Invoke(artifactId).Invoke(ct).GetAwaiter();
                        ResumptionPoint = 1;
                        if (!awaiter.IsCompleted)
                        {
                            Data.MethodBuilder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    awaiter.GetResult();
                    lock (warmedCount)
                    {
                        warmedCount.contents = warmedCount.contents + 1;
                    }
                    Data.MethodBuilder.SetResult(null);
                }
                catch (Exception ex)
                {
                    Data.MethodBuilder.SetException(ex);
                }
            }

            public void SetStateMachine(IAsyncStateMachine machine) => Data.MethodBuilder.SetStateMachine(machine);
        }
    }
}
