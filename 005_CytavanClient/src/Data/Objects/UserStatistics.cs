/*
 * Collects game statistic uploads in a MessagePack object that has a version of 1 and a list that
 * starts empty, not null.
 */
using MessagePack;
using Cytavan.Models.Statistics;
using System;
using System.Collections.Generic;

namespace Cytavan.Client.Data.Objects
{
    [MessagePackObject]
    public class UserStatistics
    {
        [MessagePack.Key(0)]
        public int Version { get; } = 1;

        [MessagePack.Key(1)]
        public List<GameStatUploadDto> GameStats { get; set; } = new List<GameStatUploadDto>();
    }
}
