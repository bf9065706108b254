/*
 * Maps a LINQ to SQL table whose rows hold four string columns, a DateTime and a
 * database-generated integer key. Each setter raises PropertyChanging, stores the value and then
 * raises PropertyChanged, but only when the value differs. The DataContext uses these events to
 * track which rows need writing when changes are submitted.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace DataLibrary
{
    [Table]
    public class ReceiptDetail: INotifyPropertyChanged, INotifyPropertyChanging
    {
        public ReceiptDetail(){}

        private string _StoreName;
		[Column]
		public string StoreName
		{
		    get
			{
				return _StoreName;
			}
			set
			{
				if (_StoreName != value)
				{
					NotifyPropertyChanging("StoreName");
					_StoreName = value;
					NotifyPropertyChanged("StoreName");
				}
			}
		}

        /// <summary>
        /// The amount is kept as free text, so nothing here checks that it is numeric.
        /// </summary>
        private string _Amount;
		[Column]
		public string Amount
		{
		    get
			{
				return _Amount;
			}
			set
			{
				if (_Amount != value)
				{
					NotifyPropertyChanging("Amount");
					_Amount = value;
					NotifyPropertyChanged("Amount");
				}
			}
		}

        private string _Category;
		[Column]
		public string Category
		{
		    get
			{
				return _Category;
			}
			set
			{
				if (_Category != value)
				{
					NotifyPropertyChanging("Category");
					_Category = value;
					NotifyPropertyChanged("Category");
				}
			}
		}

        private string _ImageName;
		[Column]
		public string ImageName
		{
		    get
			{
				return _ImageName;
			}
			set
			{
				if (_ImageName != value)
				{
					NotifyPropertyChanging("ImageName");
					_ImageName = value;
					NotifyPropertyChanged("ImageName");
				}
			}
		}

        /// <summary>
        /// If it is never set, the value stays at DateTime.MinValue.
        /// </summary>
        private DateTime _TimeCreated;
		[Column]
		public DateTime TimeCreated
		{
		    get
			{
				return _TimeCreated;
			}
			set
			{
				// DateTime equality compares ticks, so reassigning the same instant raises no
				// events.
				if (_TimeCreated != value)
				{
					NotifyPropertyChanging("TimeCreated");
					_TimeCreated = value;
					NotifyPropertyChanged("TimeCreated");
				}
			}
		}
        
        private int _Index;
		/// <summary>
		/// Index is 0 on a new object; after the insert, AutoSync.OnInsert fills in the identity
		/// value generated by the database.
		/// </summary>
		[Column(IsPrimaryKey=true,IsDbGenerated=true,DbType="INT NOT NULL Identity",CanBeNull=false,AutoSync=AutoSync.OnInsert)]
		public int Index
		{
		    get
			{
				return _Index;
			}
			set
			{
				if (_Index != value)
				{
					NotifyPropertyChanging("Index");
					_Index = value;
					NotifyPropertyChanged("Index");
				}
			}
		}
    

		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(string propertyName)
		{
			// This guards against invoking the event when it has no handlers, which would throw.
			if ((null != PropertyChanged)) 
				{
					 PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
				}
			}
 
 
			public event PropertyChangingEventHandler PropertyChanging;

 
			/// <summary>
			/// This must run before the field changes so that change tracking can capture the
			/// original value.
			/// </summary>
			private void NotifyPropertyChanging(string propertyName)
			{
				if ((null != PropertyChanging)) 
				{
					 PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
				}
			}
		}
    }
