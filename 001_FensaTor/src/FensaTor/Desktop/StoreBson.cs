using System;
using LiteDB;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop;

/// <summary>
/// F# options in LiteDB documents. None is null at runtime, so LiteDB writes no field for it and
/// reads a missing field back as null; these mappers handle Some: the value itself is stored.
/// </summary>
internal static class StoreBson {
    /// Each store opens its file with a mapper of its own: LiteDB's global mapper caches a type's
    /// mapping before it is filled, so two stores mapping one type at once could read it half-built.
    internal static BsonMapper registerOptions(BsonMapper mapper) {
        mapper.RegisterType<FSharpOption<string>>(o => new BsonValue(o.Value), b => FSharpOption<string>.Some(b.AsString));
        mapper.RegisterType<FSharpOption<double>>(o => new BsonValue(o.Value), b => FSharpOption<double>.Some(b.AsDouble));
        mapper.RegisterType<FSharpOption<int>>(o => new BsonValue(o.Value), b => FSharpOption<int>.Some(b.AsInt32));
        mapper.RegisterType<FSharpOption<long>>(o => new BsonValue(o.Value), b => FSharpOption<long>.Some(b.AsInt64));
        mapper.RegisterType<FSharpOption<bool>>(o => new BsonValue(o.Value), b => FSharpOption<bool>.Some(b.AsBoolean));
        mapper.RegisterType<FSharpOption<DateTime>>(o => new BsonValue(o.Value), b => FSharpOption<DateTime>.Some(b.AsDateTime));
        return mapper;
    }
}
