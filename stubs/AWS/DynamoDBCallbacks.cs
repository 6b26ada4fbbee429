// Stand-in for the AWS Mobile SDK for Unity's callback-style DynamoDB calls: they hand on to the AWSSDK.DynamoDBv2 package's Task methods and call back on the main thread.
using System;
using Amazon.DynamoDBv2.DataModel;
using Amazon.DynamoDBv2.Model;
using Amazon.Runtime;
using Amazon.Runtime.Internal;

namespace Amazon.DynamoDBv2
{
    public delegate void AmazonDynamoDBCallback(AmazonDynamoDBResult result);
    public delegate void AmazonDynamoDBCallback<T>(AmazonDynamoDBResult<T> result);

    /// <summary>What a DynamoDBContext call hands its callback: the exception, or null on success.</summary>
    public class AmazonDynamoDBResult
    {
        public AmazonDynamoDBResult(Exception exception, object state) { Exception = exception; State = state; }
        public Exception Exception { get; private set; }
        public object State { get; private set; }
    }

    public class AmazonDynamoDBResult<T> : AmazonDynamoDBResult
    {
        public AmazonDynamoDBResult(T result, Exception exception, object state) : base(exception, state) { Result = result; }
        public T Result { get; private set; }
    }

    public static class AmazonDynamoDBCallbackExtensions
    {
        public static void BatchGetItemAsync(this AmazonDynamoDBClient client, BatchGetItemRequest request,
            AmazonServiceCallback<BatchGetItemRequest, BatchGetItemResponse> callback, AsyncOptions options = null)
        {
            Call(client.BatchGetItemAsync(request), request, callback, options);
        }

        public static void BatchWriteItemAsync(this AmazonDynamoDBClient client, BatchWriteItemRequest request,
            AmazonServiceCallback<BatchWriteItemRequest, BatchWriteItemResponse> callback, AsyncOptions options = null)
        {
            Call(client.BatchWriteItemAsync(request), request, callback, options);
        }

        public static void SaveAsync<T>(this DynamoDBContext context, T value, AmazonDynamoDBCallback callback, AsyncOptions options = null)
        {
            var task = context.SaveAsync(value).ContinueWith(t => { t.GetAwaiter().GetResult(); return true; });
            UnityRequestQueue.Complete(task, options, (ok, error) => { if (callback != null) callback(new AmazonDynamoDBResult(error, options?.State)); });
        }

        public static void LoadAsync<T>(this DynamoDBContext context, object hashKey, object rangeKey, AmazonDynamoDBCallback<T> callback, AsyncOptions options = null)
        {
            UnityRequestQueue.Complete(context.LoadAsync<T>(hashKey, rangeKey), options,
                (result, error) => { if (callback != null) callback(new AmazonDynamoDBResult<T>(result, error, options?.State)); });
        }

        static void Call<TRequest, TResponse>(System.Threading.Tasks.Task<TResponse> task, TRequest request,
            AmazonServiceCallback<TRequest, TResponse> callback, AsyncOptions options)
            where TRequest : AmazonWebServiceRequest where TResponse : AmazonWebServiceResponse
        {
            UnityRequestQueue.Complete(task, options, (response, error) =>
            {
                if (callback != null) callback(new AmazonServiceResult<TRequest, TResponse>(request, response, error, options?.State));
            });
        }
    }
}
