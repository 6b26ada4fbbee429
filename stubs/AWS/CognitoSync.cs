// Stand-in for Amazon Cognito Sync (CognitoSyncManager, Dataset, SyncConflict...): datasets kept locally (in memory and a JSON file under Application.persistentDataPath); a sync always succeeds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Amazon.Runtime;
using Amazon.Runtime.Internal;
using UnityEngine;

namespace Amazon.CognitoSync
{
    public class AmazonCognitoSyncConfig
    {
        public RegionEndpoint RegionEndpoint { get; set; }
    }
}

namespace Amazon.CognitoSync.SyncManager
{
    public class CognitoSyncManager : IDisposable
    {
        readonly Dictionary<string, Dataset> datasets = new Dictionary<string, Dataset>();

        /// <summary>
        /// Both arguments are ignored in this stub, unlike the SDK, which uses the credentials and
        /// the config's region to reach the Cognito Sync service.
        /// </summary>
        public CognitoSyncManager(AWSCredentials cognitoCredentials, AmazonCognitoSyncConfig config) { }

        public Dataset OpenOrCreateDataset(string datasetName)
        {
            if (!datasets.TryGetValue(datasetName, out var dataset))
                datasets[datasetName] = dataset = new Dataset(datasetName);
            return dataset;
        }

        public void Dispose() { datasets.Clear(); }
    }

    public class DatasetMetadata
    {
        public DatasetMetadata(string datasetName) { DatasetName = datasetName; }
        public string DatasetName { get; private set; }
        public override string ToString() { return "DatasetName: " + DatasetName; }
    }

    /// <summary>
    /// Holds only a key and a value in this stub, whereas the SDK's record also carries its sync
    /// count, modification dates and a modified flag.
    /// </summary>
    public class Record
    {
        public Record(string key, string value) { Key = key; Value = value; }
        public string Key { get; private set; }
        public string Value { get; private set; }
    }

    public class SyncConflict
    {
        public SyncConflict(Record remoteRecord, Record localRecord)
        {
            RemoteRecord = remoteRecord;
            LocalRecord = localRecord;
        }

        public string Key { get { return (LocalRecord ?? RemoteRecord).Key; } }
        public Record RemoteRecord { get; private set; }
        public Record LocalRecord { get; private set; }
        public Record ResolveWithRemoteRecord() { return new Record(Key, RemoteRecord.Value); }
        public Record ResolveWithLocalRecord() { return new Record(Key, LocalRecord.Value); }
        public Record ResolveWithValue(string newValue) { return new Record(Key, newValue); }
    }

    public class SyncSuccessEvent : EventArgs { }

    public class SyncFailureEvent : EventArgs
    {
        public SyncFailureEvent(Exception exception) { Exception = exception; }
        public Exception Exception { get; private set; }
    }

    /// <summary>Key/value records kept in memory and in persistentDataPath/CognitoSync/&lt;name&gt;.json (written
    /// on every change). The local store is the only copy, so a sync never meets a conflict, a merge or
    /// a deletion: Synchronize writes the file and raises OnSyncSuccess on the main thread (next frame),
    /// or OnSyncFailure if the file cannot be written.</summary>
    public class Dataset : IDisposable
    {
        public delegate bool SyncConflictDelegate(Dataset dataset, List<SyncConflict> conflicts);
        public delegate bool DatasetDeletedDelegate(Dataset dataset);
        public delegate bool DatasetMergedDelegate(Dataset dataset, List<string> datasetNames);

        readonly Dictionary<string, string> records;
        readonly string path;

        public event EventHandler<SyncSuccessEvent> OnSyncSuccess;
        public event EventHandler<SyncFailureEvent> OnSyncFailure;
        /// <summary>
        /// This stub never calls these three delegates. In the SDK, Synchronize calls them when the
        /// service reports a conflict, a deleted dataset or a merge.
        /// </summary>
        public SyncConflictDelegate OnSyncConflict;
        public DatasetDeletedDelegate OnDatasetDeleted;
        public DatasetMergedDelegate OnDatasetMerged;

        internal Dataset(string datasetName)
        {
            Metadata = new DatasetMetadata(datasetName);
            path = Path.Combine(Application.persistentDataPath, "CognitoSync", datasetName + ".json");
            records = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        public DatasetMetadata Metadata { get; private set; }

        public string Get(string key)
        {
            return records.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>A null value removes the record.</summary>
        public void Put(string key, string value)
        {
            if (value == null) records.Remove(key);
            else records[key] = value;
            Save();
        }

        public void Resolve(List<Record> remoteRecords)
        {
            foreach (var record in remoteRecords)
                if (record.Value == null) records.Remove(record.Key);
                else records[record.Key] = record.Value;
            Save();
        }

        public void Synchronize()
        {
            Exception error = null;
            try { Save(); } catch (Exception e) { error = e; }
            UnityRequestQueue.Instance.ExecuteOnMainThread(() =>
            {
                if (error != null) { if (OnSyncFailure != null) OnSyncFailure(this, new SyncFailureEvent(error)); }
                else if (OnSyncSuccess != null) OnSyncSuccess(this, new SyncSuccessEvent());
            });
        }

        void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(records));
        }

        public void Dispose()
        {
            OnSyncSuccess = null;
            OnSyncFailure = null;
        }
    }
}
