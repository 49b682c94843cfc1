/*
 * A read-only view over an ArrayList of EmfMetaRecord objects. Only code in this assembly can
 * append, through Add, which returns the new item's zero-based index. Enumeration, copying and
 * synchronization all delegate to the list.
 */
namespace Sylavel.EmfToXaml
{
	using System;
	using System.Collections;

	/// <summary>
	/// Summary description for MetaRecords.
	/// </summary>
	public class EmfMetaRecordsCollection: ICollection
	{
        ArrayList list = new ArrayList();

        internal int Add(EmfMetaRecord record)
        {
            return list.Add(record);
        }

        /// <summary>
        /// A bad index throws ArgumentOutOfRangeException from ArrayList, and items come back cast
        /// to EmfMetaRecord.
        /// </summary>
        public EmfMetaRecord this[int index]
        {
            get
            {
                return (EmfMetaRecord)list[index];
            }
        }

        #region ICollection Membri di

        public bool IsSynchronized
        {
            get
            {
                return list.IsSynchronized;
            }
        }

        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        public void CopyTo(Array array, int index)
        {
            list.CopyTo(array, index);
        }

        public object SyncRoot
        {
            get
            {
                return list.SyncRoot;
            }
        }

        #endregion

        #region IEnumerable Membri di

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        #endregion
    }
}
