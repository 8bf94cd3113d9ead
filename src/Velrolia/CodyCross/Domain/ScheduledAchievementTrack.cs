/*
 * Stores a list of identifier root strings under an Id. The list-taking constructor runs the
 * default one first, then replaces its empty list with the caller's list itself, so later changes
 * to that list show here.
 */
using System;
using System.Collections.Generic;

namespace Velrolia.CodyCross.Domain
{
    public class ScheduledAchievementTrack
    {
        public Guid Id { get; set; }

        public List<string> raizesDosIdentificadores { get; set; }

        public ScheduledAchievementTrack()
        {
            Id = new Guid();
            this.raizesDosIdentificadores = new List<string>();
        }

        public ScheduledAchievementTrack(List<string> raizesDosIdentificadores): this()
        {
            this.raizesDosIdentificadores = raizesDosIdentificadores;
        }

        
    }
}
