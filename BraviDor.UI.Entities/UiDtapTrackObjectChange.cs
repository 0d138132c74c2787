/*
 * Records one field's change as an original string and a modified string, plus new and deleted
 * flags, and formats it as a one-line summary.
 */
using System;

namespace BraviDor.UI.Entities
{
    public class UiDtapTrackObjectChange : BraviDor.Data.Types.IAMObject
    {
        public Guid Id { get; private set; }
        public string Name { get; private set; }
        

        /// <summary>
        /// Null or empty input is stored as an empty string, so IsChanged can call Equals without a
        /// null check.
        /// </summary>
        private string _originalValue = "";
        public string OriginalValue
        {
            get
            {
                return _originalValue;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _originalValue = "";
                    return;
                }

                _originalValue = value;
            }
        }

        private string _modifiedValue = "";
        public string ModifiedValue
        {
            get { return _modifiedValue; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    _modifiedValue = "";
                    return;
                }

                _modifiedValue = value;
            }
        }

        private bool _isNew = false;
        /// <summary>
        /// The two flags are linked: assigning either one sets the other to its opposite, so
        /// assigning false to IsNew makes IsDeleted true. Both start false.
        /// </summary>
        public bool IsNew { get { return _isNew; } set { _isNew = value; _isDeleted = !value; } }

        private bool _isDeleted = false;
        public bool IsDeleted { get { return _isDeleted; } set { _isDeleted = value; _isNew = !value; } }
        /// <summary>
        /// An empty ModifiedValue never counts as a change. Example: an original of 80 modified to
        /// 8080 is a change, while 80 modified to empty is not.
        /// </summary>
        public bool IsChanged { get { return !_modifiedValue.Equals("") && !_originalValue.Equals(_modifiedValue, StringComparison.InvariantCulture); } }
        
        
        public UiDtapTrackObjectChange(Guid id, string name)
        {
            Id = id;
            Name = name;
        }

        public override string ToString()
        {
            // Deleted takes priority over new, then comes an unchanged record, and otherwise the
            // change line, such as Port: 80 -> 8080.
            if (IsDeleted)
                return string.Format("{0} was deleted.", Name);
            if (IsNew)
                return string.Format("New override: {0}: {1} -> {2}.", Name, " ", ModifiedValue);
            if(!IsChanged)
                return string.Format("No changes for {0}", Name);
            return string.Format("{0}: {1} -> {2}.", Name, OriginalValue, ModifiedValue);
        }
    }
}
