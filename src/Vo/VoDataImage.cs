/*
 * One captured image of a VO examination with its kind, ear side, label, description, bitmap,
 * creation time and a selection flag. Each of these raises a change notice when set through its
 * property. Clone writes the fields directly, so no notices fire, and gives the new object its own
 * copy of the bitmap.
 */
using System;
using System.Drawing;
using Common.Data.Helpers;
using Common.Interfaces.Enums;
using Newtonsoft.Json;

namespace Common.Data.Vo
{
    public class VoDataImage : ObservableData
    {
        /// <summary>
        /// A new image starts as InsideEar and takes its creation time from the local clock.
        /// </summary>
        private VoDataType m_voType = VoDataType.InsideEar;
        private Earside m_earside;
        private string m_label;
        private string m_description;
        private Bitmap m_image;
        private DateTime m_created = DateTime.Now;
        private bool m_isSelected;

        public VoDataType VOType
        {
            get => m_voType;
            set => SetProperty(value, ref m_voType);
        }

        public Earside Earside
        {
            get => m_earside;
            set => SetProperty(value, ref m_earside);
        }

        public string Label
        {
            get => m_label;
            set => SetProperty(value, ref m_label);
        }

        public string Description
        {
            get => m_description;
            set => SetProperty(value, ref m_description);
        }

        public Bitmap Image
        {
            get => m_image;
            set => SetProperty(value, ref m_image);
        }

        public DateTime Created
        {
            get => m_created;
            set => SetProperty(value, ref m_created);
        }

        /// <summary>
        /// The selection flag is left out of JSON, yet Clone still copies it.
        /// </summary>
        [JsonIgnore]
        public bool IsSelected
        {
            get => m_isSelected;
            set => SetProperty(value, ref m_isSelected);
        }

        public override object Clone()
        {
            // Bitmap.Clone gives each object its own Bitmap instance, and a null image stays null.
            var voDataImage = new VoDataImage
                              {
                                  m_voType = m_voType,
                                  m_earside = m_earside,
                                  m_label = m_label,
                                  m_description = m_description,
                                  m_isSelected = m_isSelected,
                                  m_created = m_created,
                                  m_image = (Bitmap) m_image?.Clone()
                              };

            return voDataImage;
        }
    }
}
