/*
 * Logs a snapshot of every loaded Unity object's runtime memory size, with totals for textures,
 * meshes, animation clips and everything else, and lists the largest objects first.
 * PrintMemoryUsage builds a snapshot and, when an earlier one exists, logs the changes from it. It
 * then logs the totals and up to 2000 objects and keeps the new snapshot in a static field for the
 * next call. The comparer treats two object infos as equal when they refer to the same Unity
 * object.
 */
using UnityEngine;
using UnityEngine.Profiling;
using System.Collections.Generic;
using System.Linq;

public class MemoryUsageDebugging : MonoBehaviour
{
    /// <summary>
    /// Shared across calls and null until the first one, so the first call logs no differences.
    /// </summary>
    private static Snapshot m_LastSnapshot = null;

    public static void PrintMemoryUsage()
    {
        float creationTime = Time.realtimeSinceStartup;
        Snapshot snapshot = CreateSnapshot();
        // Logs how long the walk over all objects took, measured in real time.
        Debug.Log("Snapshot created in " + (Time.realtimeSinceStartup - creationTime) + " seconds");
        if (m_LastSnapshot != null)
        {
            PrintSnapshotDifferences(m_LastSnapshot, snapshot);
        }
        PrintSnapshot(snapshot, 2000);
        m_LastSnapshot = snapshot;
    }

    private static Snapshot CreateSnapshot()
    {
        Snapshot snapshot = new Snapshot();
        snapshot.TimeStamp = Time.realtimeSinceStartup;
        // FindObjectsOfTypeAll also returns assets and inactive or hidden objects, not only those
        // in open scenes.
        snapshot.AllObjects = new List<Object>(Resources.FindObjectsOfTypeAll<Object>());
        snapshot.ObjectInfos = new List<ObjectInfo>();
        for (int i = 0; i < snapshot.AllObjects.Count; i++)
        {
            ObjectInfo oi = new ObjectInfo();
            oi.Name = snapshot.AllObjects[i].name;
            oi.Object = snapshot.AllObjects[i];
            oi.Type = snapshot.AllObjects[i].GetType();
            oi.MemUsage = Profiler.GetRuntimeMemorySizeLong(snapshot.AllObjects[i]);
            snapshot.TotalMemUsage += oi.MemUsage;
            // Types are matched exactly, so subclasses such as Cubemap fall into the other bucket.
            if (oi.Type == typeof(Texture) || oi.Type == typeof(Texture2D) || oi.Type == typeof(RenderTexture))
            {
                snapshot.TexCount += 1;
                snapshot.TexMemUsage += oi.MemUsage;
            }
            else if (oi.Type == typeof(Mesh))
            {
                snapshot.MeshCount += 1;
                snapshot.MeshMemUsage += oi.MemUsage;
            }
            else if (oi.Type == typeof(AnimationClip))
            {
                snapshot.AnimClipCount += 1;
                snapshot.AnimClipMemUsage += oi.MemUsage;
            }
            snapshot.ObjectInfos.Add(oi);
        }
        // The other figures are what remains after subtracting the three tracked categories from
        // the totals.
        snapshot.OtherCount = snapshot.ObjectInfos.Count - snapshot.TexCount - snapshot.MeshCount - snapshot.AnimClipCount;
        snapshot.OtherMemUsage = snapshot.TotalMemUsage - snapshot.TexMemUsage - snapshot.MeshMemUsage - snapshot.AnimClipMemUsage;
        // Sorted largest first so the capped list prints the biggest objects.
        snapshot.ObjectInfos = snapshot.ObjectInfos.OrderByDescending(x => x.MemUsage).ToList<ObjectInfo>();
        return snapshot;
    }

    private static void PrintSnapshot(Snapshot snapshot, int printCount = -1)
    {
        string result = "=================================== MEMORY USAGE: ===================================";
        // The N format adds group separators and two decimals, so 1234 prints as 1,234.00 in an
        // English culture.
        result += "\nTotal Object Count = " + snapshot.ObjectInfos.Count.ToString("N") + ". Total Memory Usage = " + snapshot.TotalMemUsage.ToString("N");
        result += "\nTexture Count = " + snapshot.TexCount.ToString("N") + ". Total Texture Memory Usage = " + snapshot.TexMemUsage.ToString("N");
        result += "\nMesh Count = " + snapshot.MeshCount.ToString("N") + ". Total Mesh Memory Usage = " + snapshot.MeshMemUsage.ToString("N");
        result += "\nAnimation Clip Count = " + snapshot.AnimClipCount.ToString("N") + ". Total Animation Clip Memory Usage = " + snapshot.AnimClipMemUsage.ToString("N");
        result += "\nOther Objects Count = " + snapshot.OtherCount.ToString("N") + ". Other Objects Memory Usage = " + snapshot.OtherMemUsage.ToString("N");
        Debug.Log(result);
        PrintObjectInfoList("Objects", snapshot.ObjectInfos, printCount);
    }

    private static void PrintSnapshotDifferences(Snapshot oldSnap, Snapshot newSnap)
    {
        string result = "=================================== CHANGE SINCE LAST SNAPSHOT: ===================================";
        result += "\nSeconds between snapshots = " + (newSnap.TimeStamp - oldSnap.TimeStamp);
        result += "\n";

        result += GetDifferenceString(oldSnap.ObjectInfos.Count, newSnap.ObjectInfos.Count, "Total Object Count");
        result += GetDifferenceString(oldSnap.TotalMemUsage, newSnap.TotalMemUsage, "Total Memory Usage");
        result += "\n";

        result += GetDifferenceString(oldSnap.TexCount, newSnap.TexCount, "Texture Count");
        result += GetDifferenceString(oldSnap.TexMemUsage, newSnap.TexMemUsage, "Total Texture Memory Usage");
        result += "\n";

        result += GetDifferenceString(oldSnap.MeshCount, newSnap.MeshCount, "Mesh Count");
        result += GetDifferenceString(oldSnap.MeshMemUsage, newSnap.MeshMemUsage, "Total Mesh Memory Usage");
        result += "\n";

        result += GetDifferenceString(oldSnap.AnimClipCount, newSnap.AnimClipCount, "Animation Clip Count");
        result += GetDifferenceString(oldSnap.AnimClipMemUsage, newSnap.AnimClipMemUsage, "Total Animation Clip Memory Usage");
        result += "\n";

        result += GetDifferenceString(oldSnap.OtherCount, newSnap.OtherCount, "Other Objects Count");
        result += GetDifferenceString(oldSnap.OtherMemUsage, newSnap.OtherMemUsage, "Other Objects Memory Usage");
        result += "\n";

        Debug.Log(result);
    }

    /// <summary>
    /// Counts arrive as int or long and compare as long. For example, 5 then 8 under Texture Count
    /// gives "Texture Count increased by 3. " with a trailing space.
    /// </summary>
    private static string GetDifferenceString(long oldValue, long newValue, string label)
    {
        if (oldValue > newValue)
        {
            return label + " decreased by " + (oldValue - newValue) + ". ";
        }
        else if (newValue > oldValue)
        {
            return label + " increased by " + (newValue - oldValue) + ". ";
        }
        return label + " is unchanged. ";
    }

    private static void PrintObjectInfoList(string label, List<ObjectInfo> objectInfos, int printCount = -1)
    {
        string result = label + ":\n";
        // A negative count, or one beyond the list, prints every entry; with 1,500 objects and
        // 2,000 requested, 1,500 lines print.
        if (printCount < 0 || printCount > objectInfos.Count)
        {
            printCount = objectInfos.Count;
        }
        for (int i = 0; i < printCount; i++)
        {
            result += "#" + i + ": " + objectInfos[i].Name + ": " + objectInfos[i].MemUsage.ToString("N") + " bytes - Type: " + objectInfos[i].Type + "\n";
        }
        Debug.Log(result);
    }

    /// <summary>
    /// Holds the object references alongside the per-object infos; CreateSnapshot fills the Other
    /// fields by subtraction.
    /// </summary>
    public class Snapshot
    {
        public float TimeStamp;

        public List<Object> AllObjects = new List<Object>();
        public List<ObjectInfo> ObjectInfos = new List<ObjectInfo>();

        public long TotalMemUsage;
        public long TexMemUsage;
        public long MeshMemUsage;
        public long AnimClipMemUsage;
        public long OtherMemUsage;

        public long TexCount;
        public long MeshCount;
        public long AnimClipCount;
        public long OtherCount;
    }

    public class ObjectInfo
    {
        public string Name;
        public Object Object;
        public long MemUsage;
        public System.Type Type;
    }

    public class ObjectInfoComparer : IEqualityComparer<ObjectInfo>
    {
        public int GetHashCode(ObjectInfo oi)
        {
            // A null info, or one without an object, hashes to 0, which agrees with Equals
            // treating two infos without objects as equal.
            if (oi == null || oi.Object == null)
            {
                return 0;
            }
            return oi.Object.GetHashCode();
        }

        public bool Equals(ObjectInfo x1, ObjectInfo x2)
        {
            if (object.ReferenceEquals(x1, x2))
            {
                return true;
            }
            if (object.ReferenceEquals(x1, null) || object.ReferenceEquals(x2, null))
            {
                return false;
            }

            // Compares the referenced objects with Unity's equality, not the infos themselves, so
            // infos from two snapshots match when they describe the same object.
            return x1.Object == x2.Object;
        }
    }
}
