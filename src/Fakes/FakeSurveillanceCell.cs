/*
 * Gives a surveillance cell with fixed answers. GridPosition and Volume are plain stored values,
 * while Channel and SelectedStreamType ignore writes and report preset results.
 */
using System;
using System.ComponentModel;
using JALTEVIK.Entities.DeviceOriented;
using JALTEVIK.Entities.DeviceOriented.Fakes;

namespace JALTEVIK.BusinessLogic.Fakes
{
    /// <summary>
    /// Declared without an access modifier, so it is internal and visible only inside its own
    /// assembly.
    /// </summary>
    class FakeSurveillanceCell : ISurveillanceCell
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public FakeSurveillanceCell()
        {
            
        }
        /// <summary>
        /// Each read builds a new FakeChannel, so two reads never return the same instance, and the
        /// setter discards the value.
        /// </summary>
        public IChannel Channel { get { return new FakeChannel(); } set { } }
        /// <summary>
        /// Always reads Primary, whatever was assigned.
        /// </summary>
        public StreamTypes? SelectedStreamType { get { return StreamTypes.Primary; } set { } }

        public long GridPosition { get; set; }
        public byte Volume { get; set; }
        public bool IsSoundSwitchOn
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
        public bool KeepAspectRatio
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }
    }
}
