using Microsoft.FSharp.Core;

// The F# anonymous records the route handlers answer with ({| count = … |} and the like); F# gives
// them their fields in alphabetical order, which is the constructor's order here.

[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class CountResponse<T>
{
    public CountResponse(T count) { this.count = count; }

    public T count { get; }
}

[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class RuntimeStatusResponse<A, B, C, D, E>
{
    public RuntimeStatusResponse(A computeBusy, B computeQueued, C finalizeInFlight, D lanesQueued, E metricsInFlight)
    {
        this.computeBusy = computeBusy;
        this.computeQueued = computeQueued;
        this.finalizeInFlight = finalizeInFlight;
        this.lanesQueued = lanesQueued;
        this.metricsInFlight = metricsInFlight;
    }

    public A computeBusy { get; }
    public B computeQueued { get; }
    public C finalizeInFlight { get; }
    public D lanesQueued { get; }
    public E metricsInFlight { get; }
}

[CompilationMapping(SourceConstructFlags.RecordType)]
public sealed class ActivityListResponse<A, B>
{
    public ActivityListResponse(A items, B total)
    {
        this.items = items;
        this.total = total;
    }

    public A items { get; }
    public B total { get; }
}
