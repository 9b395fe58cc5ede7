/*
 * Describes one game version for MessagePack sync: its build flag and platform id, how the game is
 * found and started (registry path and variable, start process, parameters and subfolder), how its
 * process is recognized, and how many cheats and free cheats it has.
 */
using MessagePack;
using System;

namespace Cytavan.Models
{
    [MessagePackObject]
    public class TgvSyncDto
    {
        [Key(0)]
        public long Id { get; set; }

        [Key(1)]
        public long GameId { get; set; }

        [Key(2)]
        public string Version { get; set; }

        [Key(3)]
        public byte State { get; set; }

        /// <summary>
        /// TimeCreated and TimeUpdated are not nullable, so both always carry a value, which is
        /// DateTime.MinValue if never set.
        /// </summary>
        [Key(4)]
        public DateTime TimeCreated { get; set; }

        [Key(5)]
        public bool Is64bit { get; set; }

        [Key(6)]
        public long GamePlatformId { get; set; }

        [Key(7)]
        public string AppId { get; set; }

        [Key(8)]
        public string RegistryPath { get; set; }

        [Key(9)]
        public string RegistryVariable { get; set; }

        [Key(10)]
        public string StartProcess { get; set; }

        [Key(11)]
        public string StartParam { get; set; }

        [Key(12)]
        public string StartSubfolder { get; set; }

        [Key(13)]
        public int NoOfCheats { get; set; }

        /// <summary>
        /// Sent as a raw byte, like State, so its meaning depends on the code that reads it.
        /// </summary>
        [Key(14)]
        public byte ProcessRecognitionMethod { get; set; }

        [Key(15)]
        public string ProcessName { get; set; }

        [Key(16)]
        public string RequiredModuleName { get; set; }

        [Key(17)]
        public bool IsPrepareAutomatic { get; set; }

        [Key(18)]
        public int NoOfFreeCheats { get; set; }

        [Key(19)]
        public DateTime TimeUpdated { get; set; }

    }
}
