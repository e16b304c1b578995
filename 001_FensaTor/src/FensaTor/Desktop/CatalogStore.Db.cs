/*
 * Opens the LiteDB catalogue, reads artifacts from it and deletes aliases from it, using
 * reflection to map F# records that LiteDB cannot map on its own. registerRecord picks a record
 * type's widest constructor and writes one BSON field per constructor parameter, named after the
 * matching property. Reading calls that constructor with each field converted back. toBson and
 * ofBson recurse through options and lists, so nested shapes such as an option of a list
 * round-trip. A field missing from a stored document comes back as None, an empty list or the
 * type's default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LiteDB;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace FensaTor.Desktop
{
    public static partial class CatalogStore
    {
        /// <summary>
        /// Opens the catalogue file. F# records have no setters and hold options and lists, which
        /// LiteDB cannot map by itself: ArtifactRecord is written field by field (None as null,
        /// lists as arrays) and read back through its constructor. Aliases are keyed by path.
        /// </summary>
        public static LiteDatabase openDb(string path)
        {
            // The mapper belongs to this database instance and carries the custom record
            // registration into it.
            var mapper = new BsonMapper();
            registerRecord<ArtifactRecord>(mapper);
            // The alias's Path becomes the document _id with auto-id off, so each path names at
            // most one alias and deleteAliases can delete by the path string itself.
            mapper.Entity<DuplicateAlias>().Id(a => a.Path, false);
            var db = new LiteDatabase(new ConnectionString { Filename = path }, mapper);
            // Dates are read back as UTC; ofBson still forces the Utc kind on record fields.
            db.UtcDate = true;
            return db;
        }

        /// <summary>
        /// Each artifact document is built through the registered mapping, that is through the
        /// record constructor, and the whole collection is collected into an F# list.
        /// </summary>
        public static FSharpList<ArtifactRecord> loadAll(LiteDatabase db) =>
            ListModule.OfSeq(db.GetCollection<ArtifactRecord>(CollectionName, BsonAutoId.ObjectId).FindAll());

        /// <summary>
        /// Marks two curried argument groups of one argument each, so F# callers see db and paths
        /// as separate arguments.
        /// </summary>
        [CompilationArgumentCounts(new[] { 1, 1 })]
        public static void deleteAliases(LiteDatabase db, FSharpList<string> paths)
        {
            ILiteCollection<DuplicateAlias> col = db.GetCollection<DuplicateAlias>(AliasCollectionName, BsonAutoId.ObjectId);
            foreach (string p in paths)
            {
                // Deletion is by _id, which is the path; a path with no alias deletes nothing.
                col.Delete(new BsonValue(p));
            }
        }

        internal static void registerRecord<T>(BsonMapper mapper)
        {
            // Fields in record order: the constructor's parameters, each read back from the property of its name.
            ConstructorInfo ctor = typeof(T).GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderByDescending(c => c.GetParameters().Length).First();
            // Parameters are matched to properties ignoring case, for example parameter path to
            // property Path, and the property's own name becomes the BSON key.
            PropertyInfo[] fields = ctor.GetParameters()
                .Select(p => typeof(T).GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.IgnoreCase)).ToArray();
            mapper.RegisterType<T>(
                r =>
                {
                    var doc = new BsonDocument();
                    // Example: a record whose Notes is None and whose Tags is a list of "a" and
                    // "b" is written as Notes null and Tags as a two-element array.
                    foreach (PropertyInfo f in fields)
                        doc[f.Name] = toBson(mapper, f.PropertyType, f.GetValue(r));
                    return doc;
                },
                bson =>
                {
                    BsonDocument doc = bson.AsDocument;
                    // A field absent from the document is passed as Null, so a document lacking a
                    // field still constructs, with None, an empty list or a default value.
                    object[] args = fields.Select(f => ofBson(mapper, f.PropertyType, doc.TryGetValue(f.Name, out BsonValue v) ? v : BsonValue.Null)).ToArray();
                    // The arguments follow the constructor's parameter order because fields was
                    // built from that constructor.
                    return (T)ctor.Invoke(args);
                });
        }

        static bool isOption(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(FSharpOption<>);

        static bool isList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(FSharpList<>);

        static BsonValue toBson(BsonMapper mapper, Type t, object value)
        {
            // An F# None is a null reference at run time, so it is caught here and stored as null.
            if (value == null)
                return BsonValue.Null;
            if (isOption(t))
                return toBson(mapper, t.GetGenericArguments()[0], t.GetProperty("Value").GetValue(value));
            if (isList(t))
            {
                Type e = t.GetGenericArguments()[0];
                // Each element is converted with the element type, so a list of options stores its
                // None items as nulls.
                return new BsonArray(((System.Collections.IEnumerable)value).Cast<object>().Select(x => toBson(mapper, e, x)));
            }
            return mapper.Serialize(t, value);
        }

        static object ofBson(BsonMapper mapper, Type t, BsonValue v)
        {
            if (isOption(t))
            {
                // A null or missing value reads as None; anything else becomes Some of the inner
                // conversion.
                if (v == null || v.IsNull)
                    return null;
                Type inner = t.GetGenericArguments()[0];
                return t.GetMethod("Some").Invoke(null, new[] { ofBson(mapper, inner, v) });
            }
            if (isList(t))
            {
                Type e = t.GetGenericArguments()[0];
                // A value that is not an array, null included, yields an empty list instead of
                // failing.
                Array items = Array.CreateInstance(e, v.IsArray ? v.AsArray.Count : 0);
                for (int i = 0; i < items.Length; i++)
                    items.SetValue(ofBson(mapper, e, v.AsArray[i]), i);
                // ListModule.OfArray is generic, so it is closed over the element type at run time
                // to build the right FSharpList type.
                return typeof(ListModule).GetMethod("OfArray").MakeGenericMethod(e).Invoke(null, new object[] { items });
            }
            if (v == null || v.IsNull)
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(DateTime))
                return DateTime.SpecifyKind(v.AsDateTime.ToUniversalTime(), DateTimeKind.Utc);
            return mapper.Deserialize(t, v);
        }
    }
}
