/*
 * Zapisy carries the columns of one entry, builds an account string from Synt and Poz1 to Poz5,
 * and treats two objects as equal when Id and RokId both match. Equals and GetHashCode use the
 * same pair, so sets and dictionaries keyed by Zapisy collapse objects that share it.
 */
using FluentNHibernate.Mapping;
using NHibernate;
using System;

namespace Common.Sage.DB.Model
{
    public class Zapisy
    {
        public virtual int Id { get; set; }
        public virtual Guid Uid { get; set; }
        public virtual string NumerDok { get; set; }
        public virtual int NrRozbKP { get; set; }
        public virtual int RokId { get; set; }
        public virtual string Waluta { get; set; }
        public virtual int? Tabela { get; set; }
        public virtual int IdDlaRozliczen { get; set; }
        public virtual int? Dokument { get; set; }
        public virtual int Pozycja { get; set; }
        public virtual int Rozbicie { get; set; }
        public virtual byte Typopisu { get; set; }
        public virtual byte TypRozb { get; set; }
        public virtual decimal Kwota { get; set; }
        public virtual decimal Wkwota { get; set; }
        public virtual int ZapisRownolegly { get; set; }
        public virtual int Strona { get; set; }
        public virtual byte Automat { get; set; }
        public virtual byte KontoRap { get; set; }
        public virtual DateTime? Dataokr { get; set; }
        public virtual DateTime? DataZap { get; set; }
        public virtual string Opis { get; set; }
        public virtual int? Synt { get; set; }
        public virtual int Poz1 { get; set; }
        public virtual int Poz2 { get; set; }
        public virtual int Poz3 { get; set; }
        public virtual int Poz4 { get; set; }
        public virtual int Poz5 { get; set; }
        public virtual string Konto
        {

            get
            {

                // Synt is nullable, and a null int? prints as an empty string, so with Synt null
                // and Poz1 = 3 the result is "-3".
                string wynikKonta = Synt.ToString();
                // Each level is appended only while every earlier level is positive: Synt 201,
                // Poz1 3, Poz2 0 and Poz3 5 give "201-3", and Poz3 is dropped.
                if (Poz1 > 0)
                {
                    wynikKonta += "-" + Poz1.ToString();
                    if (Poz2 > 0)
                    {
                        wynikKonta += "-" + Poz2.ToString();
                        if (Poz3 > 0)
                        {
                            wynikKonta += "-" + Poz3.ToString();
                            if (Poz4 > 0)
                            {
                                wynikKonta += "-" + Poz4.ToString();
                                if (Poz5 > 0)
                                {
                                    wynikKonta += "-" + Poz5.ToString();
                                }
                            }
                        }
                    }
                }

                return wynikKonta;
            }
        }
        public virtual int Typkursu { get; set; }

        public virtual decimal Kurs { get; set; }

        public virtual short PrzeksKR { get; set; }
        public virtual decimal KursEuro { get; set; }
        public virtual byte ZapisVat { get; set; }
        public virtual short Przeks { get; set; }



        public override bool Equals(object obj)
        {
            // The as cast also accepts subclasses of Zapisy, and it turns null or any other type
            // into a false result.
            Zapisy other = obj as Zapisy;
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }
            // Two distinct objects are equal only when both RokId and Id match, whatever their
            // other properties hold.
            return other.RokId == RokId && other.Id == Id;
        }

        public override int GetHashCode()
        {
            // This hashes the same two values that Equals compares, so equal objects hash alike;
            // Id 12 with RokId 2 hashes the string "12|2".
            return (Id.ToString() + "|" + RokId.ToString()).GetHashCode();
        }

    }
   
}
