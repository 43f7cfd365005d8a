/*
 * Holds one value read by the debugger: its name, path, type, display text and kind flags. The
 * thread id and frame index tie it to a stack frame. With both present, child values are fetched
 * from the engine by Path on the first request and cached. The sync and async getters share that
 * cache, and sibling expressions resolve in the same frame context.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using RalneRa.Tools;

namespace RalneRa.Debugger
{
    public class VarValue
    {
        /// <summary>
        /// Null, together with frameIndex, when the value has no frame context, which stops the
        /// child lookup.
        /// </summary>
        private readonly int? threadId;
        private readonly int? frameIndex;
        private readonly DebuggerEngine engine;
        private IEnumerable<VarValue> childValues;


        public VarValue(int? threadId,
                        int? frameIndex,
                        string name,
                        string path,
                        string typeName,
                        string valueStr,
                        bool isArray,
                        bool isComplex,
                        bool isNull, 
                        bool isProperty,
                        bool isPrivate, 
                        bool isStatic,
                        DebuggerEngine engine)
        {
            this.threadId = threadId;
            this.frameIndex = frameIndex;
            Name = name;
            Path = path;
            TypeName = typeName;
            DisplayValue = valueStr;
            IsArray = isArray;
            IsComplex = isComplex;
            IsNull = isNull;
            IsProperty = isProperty;
            IsPrivate = isPrivate;
            IsStatic = isStatic;
            this.engine = engine;

            // Scalars get an empty child array up front, so both getters return it without asking
            // the engine.
            if (!isComplex && !isArray)
            {
                childValues = new VarValue[0];
            }
        }

        public string Name { get; }
        public string Path { get; }
        public string TypeName { get; }
        public string DisplayValue { get; }
        public bool IsArray { get; }
        public bool IsComplex { get; }
        public bool IsNull { get; }
        public bool IsProperty { get; }
        public bool IsPrivate { get; }
        public bool IsStatic { get; }

        /// <summary>
        /// Passes the nullable thread id and frame index unchanged, so the expression is resolved
        /// in this value's frame context.
        /// </summary>
        public Task<VarValue> GetSiblingValueAsync(string expression)
        {
            return engine.ResolveAsync(expression, threadId, frameIndex);
        }

        /// <summary>
        /// Returns null when nothing is cached and either the thread id or the frame index is
        /// missing.
        /// </summary>
        public IEnumerable<VarValue> GetChildValues()
        {
            if (childValues==null && threadId.HasValue && frameIndex.HasValue)
            {
                childValues = engine.ResolveChildren(Path, threadId.Value, frameIndex.Value);
            }

            return childValues;
        }

        public async Task<IEnumerable<VarValue>> GetChildValuesAsync()
        {
            // Shares the cache with GetChildValues, so whichever getter runs first fills it for
            // both.
            if (childValues==null && threadId.HasValue && frameIndex.HasValue)
            {
                childValues = await engine.ResolveChildrenAsync(Path, threadId.Value, frameIndex.Value);
            }

            return childValues;
        }

        /// <summary>
        /// Equality is decided by the composite hash alone; IsProperty, IsPrivate, IsStatic and the
        /// engine are not part of that hash.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is VarValue value &&
                   GetHashCode() == value.GetHashCode();
        }

        public override int GetHashCode()
        {
            return Tools.HashHelper.GetCompositeHashCode(nameof(VarValue), 
                                                    Name,
                                                    Path,
                                                    IsComplex,
                                                    IsNull,
                                                    IsArray,
                                                    DisplayValue,
                                                    TypeName,
                                                    threadId,
                                                    frameIndex);
        }
    }
}
