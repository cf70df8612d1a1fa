/*
 * Builds one compiled cast delegate from TIn to TOut per type pair, cached in a static field.
 */
using System;
using System.Linq.Expressions;

namespace Utilities
{
    #region New FieldType Utilities
    public static class ConverterHolder<TIn, TOut>
    {
        public static Func<TIn, TOut> Converter;

        static ConverterHolder()
        {
            ParameterExpression param = Expression.Parameter(typeof(TIn), "i");
            // An inconvertible pair throws here, failing type initialization.
            Converter = Expression.Lambda<Func<TIn, TOut>>(
                Expression.Convert(param, typeof(TOut)),
                param).Compile();
        }
    }
    #endregion New FieldType Utilities
}
