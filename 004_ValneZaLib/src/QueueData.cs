/*
 * Holds one queue's statistics as a serializable PbxData, with plain counters and a UTC update
 * stamp. A newer snapshot of the same queue is merged in with Update. Name and Abbreviation fall
 * back to a generated label while they are unset.
 */
using System;
using System.Collections;
using System.Web;

namespace ValneZa.Lib
{
	[Serializable]
	public class QueueData : PbxData
	{
		/// <summary>
		/// Stamped with the UTC time when the object is built, until Update or the setter replaces
		/// it.
		/// </summary>
		private DateTime	dtUpdateUtc		=	DateTime.UtcNow;	// this is local (not from pbx)
		private string		sName			=	"";					// name of queue
		private string		sAbbreviation	=	"";					// abbreviated name of queue

		private int	nNumber;
		private int	nTotal;
		private int	nUnans;
		private int	nBusyCount;
		private int nAvRing;
		private int nAvServ;
		private int nBusyTime;
		private int nNow;
		private int nLongQueue;
		private int nAvQueue;

		public int Number
		{
			get { return nNumber; }
			set { nNumber = value; }
		}

		public int Total
		{
			get { return nTotal; }
			set { nTotal = value; }
		}

		public int Unans
		{
			get { return nUnans; }
			set { nUnans = value; }
		}

		public int BusyCount
		{
			get { return nBusyCount; }
			set { nBusyCount = value; }
		}

		public int AvRing
		{
			get { return nAvRing; }
			set { nAvRing = value; }
		}

		public int AvServ
		{
			get { return nAvServ; }
			set { nAvServ = value; }
		}

		public int BusyTime
		{
			get { return nBusyTime; }
			set { nBusyTime = value; }
		}

		public int Now
		{
			get { return nNow; }
			set { nNow = value; }
		}

		public int LongQueue
		{
			get { return nLongQueue; }
			set { nLongQueue = value; }
		}

		public int AvQueue
		{
			get { return nAvQueue; }
			set { nAvQueue = value; }
		}

		public string Name
		{
			get
			{
				// Number 3 with no name set yields "Queue 3"; assigning "" restores this fallback,
				// and a null name is returned as null.
				if (sName == "") { return "Queue " + nNumber.ToString(); }
				return sName;
			}
			set { sName = value; }
		}

		public string Abbreviation
		{
			get
			{
				if (sAbbreviation == "") { return "Queue " + nNumber.ToString(); }
				return sAbbreviation;
			}
			set { sAbbreviation = value; }
		}

		public DateTime UpdateUtc
		{
			get { return dtUpdateUtc; }
			set { dtUpdateUtc = value; }
		}

		/// <summary>
		/// Copies every counter, the number and the timestamp from queue, but leaves Name and
		/// Abbreviation as they were; a null queue throws.
		/// </summary>
		public void Update(QueueData queue)
		{
			Number		= queue.Number;
			Total		= queue.Total;
			Unans		= queue.Unans;
			BusyCount	= queue.BusyCount;
			AvRing		= queue.AvRing;
			AvServ		= queue.AvServ;
			BusyTime	= queue.BusyTime;
			Now			= queue.Now;
			LongQueue	= queue.LongQueue;
			AvQueue		= queue.AvQueue;
			UpdateUtc	= queue.UpdateUtc;
		}
	}
}
