/*
 * Holds the player's A/B test group numbers, parsed from a MiniJSON dictionary in which every key
 * is optional; the class has no access modifier, so it is internal to its assembly.
 */
using System.Collections.Generic;
using UnityEngine;
using Velrolia.MiniJSON;

namespace Velrolia.CodyCross.Domain
{
    class PlayerGrupoAB
    {
        public PlayerGrupoAB()
        {
            this.Id = 1;
            // GrupoABPack starts at -1 while the other groups start at 0, so a missing key can be
            // told apart from group 0.
            this.GrupoABPack = -1;
            this.GrupoABEarlyInt = 0;
            this.NoPacks = 0;
            this.DDRwd = 0;
            this.HardModeToggle = 0;
            this.Banner = 0;
        }

        /// <summary>
        /// Each key is checked with ContainsKey, so absent keys keep the constructor defaults
        /// instead of throwing; Id stays 1 because JSON never sets it.
        /// </summary>
        public PlayerGrupoAB(Dictionary<string, object> json) : this()
        {
            if(json.ContainsKey("GrupoABPack")){
                this.GrupoABPack = json["GrupoABPack"].AsInt();
            }
            if(json.ContainsKey("GrupoABEarlyInt")){
                this.GrupoABEarlyInt = json["GrupoABEarlyInt"].AsInt();

            }
            if(json.ContainsKey("NoPacks")){
                this.NoPacks = json["NoPacks"].AsInt();
            }
            if(json.ContainsKey("DDRwd")){
                this.DDRwd = json["DDRwd"].AsInt();
            }
            if(json.ContainsKey("HardModeToggle")){
                this.HardModeToggle = json["HardModeToggle"].AsInt();
            }
            if(json.ContainsKey("Banner")){
                    this.Banner = json["Banner"].AsInt();
            }
            
        }
        
        public int Id { get; set; }
        public int GrupoABPack { get; set; }
        public int GrupoABEarlyInt { get; set; }
        public int NoPacks { get; set; }
        public int DDRwd { get; set; }
        public int HardModeToggle { get; set; }
        public int Banner { get; set; }

    }
}
