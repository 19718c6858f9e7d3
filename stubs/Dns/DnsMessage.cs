// Stand-in for ARSoft.Tools.Net.Dns (old API): DNS messages, questions and records as
// CLDNSServer uses them; converted to and from the wire by the DNS package (DNS.Protocol).
using System;
using System.Collections.Generic;
using System.Net;
using DNS.Protocol;
using DNS.Protocol.ResourceRecords;

namespace ARSoft.Tools.Net.Dns
{
    // Wire values; other types, classes and codes pass through unnamed.
    public enum RecordType { A = 1, CName = 5 }

    public enum RecordClass { INet = 1 }

    public enum ReturnCode { NoError = 0, ServerFailure = 2, NxDomain = 3 }

    public abstract class DnsMessageBase
    {
        public int TransactionID { get; set; }
        public bool IsQuery { get; set; }
        public ReturnCode ReturnCode { get; set; }
    }

    public class DnsMessage : DnsMessageBase
    {
        public List<DnsQuestion> Questions { get; private set; }
        public List<DnsRecordBase> AnswerRecords { get; private set; }
        public List<DnsRecordBase> AdditionalRecords { get; private set; }
        public bool IsRecursionDesired { get; set; }

        public DnsMessage()
        {
            Questions = new List<DnsQuestion>();
            AnswerRecords = new List<DnsRecordBase>();
            AdditionalRecords = new List<DnsRecordBase>();
        }

        internal static DnsMessage FromRequest(Request request)
        {
            DnsMessage m = new DnsMessage();
            m.TransactionID = request.Id;
            m.IsQuery = true;
            m.IsRecursionDesired = request.RecursionDesired;
            foreach (Question q in request.Questions)
                m.Questions.Add(new DnsQuestion(q.Name.ToString(), (RecordType)(int)q.Type, (RecordClass)(int)q.Class));
            foreach (IResourceRecord r in request.AdditionalRecords) m.AdditionalRecords.Add(DnsRecordBase.FromWire(r));
            return m;
        }

        internal static DnsMessage FromResponse(Response response)
        {
            DnsMessage m = new DnsMessage();
            m.TransactionID = response.Id;
            m.ReturnCode = (ReturnCode)(int)response.ResponseCode;
            foreach (Question q in response.Questions)
                m.Questions.Add(new DnsQuestion(q.Name.ToString(), (RecordType)(int)q.Type, (RecordClass)(int)q.Class));
            foreach (IResourceRecord r in response.AnswerRecords) m.AnswerRecords.Add(DnsRecordBase.FromWire(r));
            foreach (IResourceRecord r in response.AdditionalRecords) m.AdditionalRecords.Add(DnsRecordBase.FromWire(r));
            return m;
        }

        internal Request ToRequest()
        {
            Request r = new Request();
            r.Id = TransactionID;
            r.RecursionDesired = IsRecursionDesired;
            foreach (DnsQuestion q in Questions) r.Questions.Add(q.ToWire());
            return r;
        }

        internal Response ToResponse()
        {
            Response r = new Response();
            r.Id = TransactionID;
            r.ResponseCode = (ResponseCode)(int)ReturnCode;
            r.RecursionAvailable = true;
            foreach (DnsQuestion q in Questions) r.Questions.Add(q.ToWire());
            foreach (DnsRecordBase a in AnswerRecords) r.AnswerRecords.Add(a.ToWire());
            foreach (DnsRecordBase a in AdditionalRecords) r.AdditionalRecords.Add(a.ToWire());
            return r;
        }
    }

    public class DnsQuestion
    {
        public string Name { get; private set; }
        public RecordType RecordType { get; private set; }
        public RecordClass RecordClass { get; private set; }

        public DnsQuestion(string name, RecordType recordType, RecordClass recordClass)
        {
            Name = name;
            RecordType = recordType;
            RecordClass = recordClass;
        }

        internal Question ToWire()
        {
            return new Question(new Domain(Name), (DNS.Protocol.RecordType)(int)RecordType, (DNS.Protocol.RecordClass)(int)RecordClass);
        }
    }

    public abstract class DnsRecordBase
    {
        public string Name { get; protected set; }
        public RecordType RecordType { get; protected set; }
        public int TimeToLive { get; protected set; }

        internal abstract IResourceRecord ToWire();

        internal static DnsRecordBase FromWire(IResourceRecord r)
        {
            if (r is IPAddressResourceRecord && r.Type == DNS.Protocol.RecordType.A)
                return new ARecord(r.Name.ToString(), (int)r.TimeToLive.TotalSeconds, ((IPAddressResourceRecord)r).IPAddress);
            if (r is CanonicalNameResourceRecord)
                return new CNameRecord(r.Name.ToString(), (int)r.TimeToLive.TotalSeconds, ((CanonicalNameResourceRecord)r).CanonicalDomainName.ToString());
            return new UnknownRecord(r);
        }
    }

    public class ARecord : DnsRecordBase
    {
        public IPAddress Address { get; private set; }

        public ARecord(string name, int timeToLive, IPAddress address)
        {
            Name = name;
            RecordType = RecordType.A;
            TimeToLive = timeToLive;
            Address = address;
        }

        internal override IResourceRecord ToWire()
        {
            return new IPAddressResourceRecord(new Domain(Name), Address, TimeSpan.FromSeconds(TimeToLive));
        }
    }

    public class CNameRecord : DnsRecordBase
    {
        public string CanonicalName { get; private set; }

        public CNameRecord(string name, int timeToLive, string canonicalName)
        {
            Name = name;
            RecordType = RecordType.CName;
            TimeToLive = timeToLive;
            CanonicalName = canonicalName;
        }

        internal override IResourceRecord ToWire()
        {
            return new CanonicalNameResourceRecord(new Domain(Name), new Domain(CanonicalName), TimeSpan.FromSeconds(TimeToLive));
        }
    }

    /// <summary>Any other record: passed on as it came.</summary>
    public class UnknownRecord : DnsRecordBase
    {
        private readonly IResourceRecord m_Record;

        internal UnknownRecord(IResourceRecord record)
        {
            m_Record = record;
            Name = record.Name.ToString();
            RecordType = (RecordType)(int)record.Type;
            TimeToLive = (int)record.TimeToLive.TotalSeconds;
        }

        internal override IResourceRecord ToWire()
        {
            return m_Record;
        }
    }
}
