using System.Collections.ObjectModel;
using ROOT.CIMV2.Win32;

namespace MelsaRa.ShellConfig.Lib
{
    /// <summary>
    /// The volumes of this machine (WMI Win32_Volume).
    /// </summary>
    public class Partition : Base
    {
        /// <summary>
        /// Refilled in place by Scan, since views bind it once.
        /// </summary>
        public ObservableCollection<PartitionEntry> Partitions { get; } = new ObservableCollection<PartitionEntry>();

        public override void Scan()
        {
            Partitions.Clear();
            foreach (var volume in Volume.GetInstances())
            {
                Partitions.Add(new PartitionEntry(volume));
            }

            _onFinished?.Invoke();
        }

        /// <summary>
        /// Gives each volume that has a file system and no drive letter the first free letter, so
        /// that the next scan finds what is on it.
        /// </summary>
        public override bool Automate()
        {
            var usedLetters = DriveInfo.GetDrives().Select(q => char.ToUpperInvariant(q.Name[0])).ToHashSet();
            var changed = false;

            foreach (var entry in Partitions.Where(q => !string.IsNullOrEmpty(q.Partition.FileSystem) && string.IsNullOrEmpty(q.Partition.DriveLetter)))
            {
                var letter = Enumerable.Range('C', 'Z' - 'C' + 1).Select(q => (char)q).FirstOrDefault(q => !usedLetters.Contains(q));
                if (letter == default)
                {
                    break;
                }

                usedLetters.Add(letter);
                changed = entry.Partition.AddMountPoint($"{letter}:") == 0 || changed;
            }

            return changed;
        }

        public class PartitionEntry
        {
            public PartitionEntry(Volume partition)
            {
                Partition = partition;
            }

            public Volume Partition { get; }

            public string? DriveLetter => Partition.DriveLetter;

            public string? Label => Partition.Label;

            /// <summary>
            /// The capacity in GB, one decimal.
            /// </summary>
            public string Size => $"{Partition.Capacity / 1073741824.0:0.0} GB";
        }
    }
}
