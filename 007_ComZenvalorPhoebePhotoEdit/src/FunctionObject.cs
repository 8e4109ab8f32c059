/*
 * Declares reusable delegate signatures: void handlers with zero to two arguments and functions
 * returning TResult.
 */
namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// Distinct from Function&lt;TResult&gt; by generic arity.
    /// </summary>
    public delegate void Function(object sender);
    public delegate void FunctionHandler(); 
    public delegate void FunctionHandler<T>(T obj);
    public delegate void FunctionHandler<T1, T2>(T1 arg1, T2 arg2);
    public delegate TResult Function<TResult>( );
    public delegate TResult Function<T, TResult>( T arg );
    public delegate TResult Function<T1, T2, TResult>( T1 arg1, T2 arg2 );

}
