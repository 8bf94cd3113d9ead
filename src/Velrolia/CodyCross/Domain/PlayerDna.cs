/*
 * Player segmentation flags from the server: buyer and subscriber codes kept as raw ints with enum
 * views, plus booleans read from abbreviated JSON keys. The enum properties are BsonIgnore, so
 * LiteDB stores only the ints.
 */
namespace Velrolia.CodyCross.Domain
{
    using System.Collections.Generic;
    using LiteDB;
    using MiniJSON;

    public class PlayerDna
    {
        public PlayerDna()
        {
            // Id is fixed at 1, and the JSON constructor never sets it, so every parsed instance
            // has that Id.
            this.Id = 1;
            this.Googler = false;
            this.Comprador = 0;
            this.Assinante = 0;
            this.VeRwd = false;
            // VeInter defaults to true while the other flags default to false.
            this.VeInter = true;
            this.VePlcmtFreeTokens = false;
        }

        public PlayerDna(Dictionary<string, object> json) : this()
        {
            // JSON keys are abbreviated: "Gl" feeds Googler and "VePlcmtFt" feeds
            // VePlcmtFreeTokens.
            this.Googler = json["Gl"].AsBoolean();
            this.Comprador = json["Comprador"].AsInt();
            this.Assinante = json["Assinante"].AsInt();
            this.VeRwd = json["VeRwd"].AsBoolean();
            this.VeInter = json["VeInter"].AsBoolean();
            this.VePlcmtFreeTokens = json["VePlcmtFt"].AsBoolean();
        }

        public enum BuyerMode : int
        {
            NOT_BUYER = 0,
            TOKEN_BUYER = 1,
            PACK_BUYER = 2,
            PACK_AND_TOKEN_BUYER = 3,
            OLD_BUYER = 4,
            UNKNOWN = 5,
            PREMIUM = 6
        }

        public enum SubscriberMode : int
        {
            NOT_SUBSCRIBER = 0,
            SUBSCRIBER = 1,
            EX_SUBSCRIBER = 2
        }
        
        public int Id { get; set; }
        public bool Googler { get; set; }
        public int Comprador { get; set; }
        public int Assinante { get; set; }
        public bool VeRwd { get; set; }
        public bool VeInter { get; set; }
        public bool VePlcmtFreeTokens { get; set; }
        
        [BsonIgnore]
        public BuyerMode BuyerStatus
        {
            get 
            { 
                // The cast does not validate, so a code such as 9 yields an unnamed BuyerMode
                // value.
                return (BuyerMode) Comprador; 
            }
        }
        
        [BsonIgnore]
        public SubscriberMode SubscriberStatus
        {
            get 
            {   
                return (SubscriberMode) Assinante;
            }
        }
        
        public bool IsAssinante()
        {
            // Only code 1, SUBSCRIBER, counts; EX_SUBSCRIBER (2) returns false.
            return Assinante == 1;
        }

        /// <summary>
        /// Verifica se o jogador está nos grupos onde compra token.
        /// </summary>
        /// <returns><c>True</c> se pode comprar.</returns>
        public bool IsBuyer()
        {
            // Excludes NOT_BUYER, OLD_BUYER and UNKNOWN, so codes 1, 2, 3 and 6, and any unlisted
            // code such as 7, return true.
            return this.Comprador != 0 && this.Comprador != 4 && this.Comprador != 5;
        }
    }
}
