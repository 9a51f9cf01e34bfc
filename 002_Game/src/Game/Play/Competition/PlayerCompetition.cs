/*
 * Keeps the client's copy of the player's competition state and exchanges it with the server
 * through CompetitionRpcReq. Each Send method creates a managed request with a timeout of 7 and
 * executes it only if the request has no error yet, then returns it. Replies arrive in
 * OnClientCmdReceived, which updates the phase, next average, start position, competitor list and
 * op-average flag, and dispatches a CompetitionEvent. It then completes the matching pending
 * request by its id.
 */
using System.Collections.Generic;

using Game.Core.Common;
using Game.Core.Event;
using Game.Core.Async;
using TitanUtil;

namespace Game.Play.Competition
{
    public sealed class PlayerCompetition
    {
        public PlayerCompetition()
        {
            _competitorList = new List<int>();
            _nextAvg = 0;
            _showOpAvg = false;
            _phase = CompetitionPhase.NotCompetition;
            Event = new EventDispatcher<CompetitionEvent>();
            _startPosition = 0;
        }

        public EventDispatcher<CompetitionEvent> Event
        {
            get;
            private set;
        }
        public CompetitionPhase Phase
        {
            get { return _phase; }
        }

        public List<int> CompetitorList
        {
            get { return _competitorList; }
        }

        public int NextAvg
        {
            get { return _nextAvg; }
        }
        public bool ShowOpAvg
        {
            get { return _showOpAvg; }
        }
        public int StartPosition
        {
            get { return _startPosition; }
        }

        public CompetitionRpcReq SendGetStatusReq()
        {
            var request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CompetitionRpcReq>(7f);

            if (request.Error == null)
            {
                // The null becomes args[1] in OnExecute, so the command is sent with no extra
                // argument list.
                request.Execute(CompetitionRpcCmd.GetStatusReq, null);
            }

            return request;
        }
        public CompetitionRpcReq SendGetCompetitorReq()
        {
            var request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CompetitionRpcReq>(7f);

            if (request.Error == null)
            {
                request.Execute(CompetitionRpcCmd.GetCompetitorReq, null);
            }

            return request;
        }
        public CompetitionRpcReq SendCheckNextDayReq()
        {
            var request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CompetitionRpcReq>(7f);

            if (request.Error == null)
            {
                request.Execute(CompetitionRpcCmd.CheckNextDayReq, null);
            }

            return request;
        }
        public CompetitionRpcReq SendCompetitionEndingReq()
        {
            var request = SingletonBase<AsyncOpManager>.Instance.CreateManagedAsyncOp<CompetitionRpcReq>(7f);

            if (request.Error == null)
            {
                request.Execute(CompetitionRpcCmd.CompetitionEndingReq, null);
            }

            return request;
        }
        public void OnClientCmdReceived(CompetitionRpcCmd cmd, ulong id, List<uint> intArgs1, List<uint> intArgs2)
        {
            // intArgs1[0] holds the error number; later elements hold the reply's values, or the
            // schedule day for ScheduleError.
            var errno = (CompetitionRpcErrno)intArgs1[0];
            // Passed to ToCompetitionException for every error number; only ScheduleError reads
            // it, so it stays 0 otherwise.
            var scheduleDay = 0;

            // Any other error number changes no state and raises no event; it reaches the pending
            // request only as an exception below.
            switch(errno)
            {
                case CompetitionRpcErrno.Success:
                    switch (cmd)
                    {
                        case CompetitionRpcCmd.GetStatusRply:
                            SetStatus(intArgs1);
                            break;
                        case CompetitionRpcCmd.GetCompetitorRply:
                            SetCompetitorList(intArgs1, intArgs2);
                            break;
                        case CompetitionRpcCmd.CheckNextDayRply:
                            CheckedNextDay(intArgs1);
                            break;
                        case CompetitionRpcCmd.CompetitionEndingRply:
                            CompetitionEnding();
                            break;
                        default:
                            Log.Error("Unexpected Command -- {0}", cmd);
                            break;
                    }
                    break;
                // A schedule error resets the phase to NotCompetition and raises SET_IS_DONE, the
                // same event as a successful next-day check.
                case CompetitionRpcErrno.ScheduleError:
                    scheduleDay = (int)intArgs1[1];
                    _phase = CompetitionPhase.NotCompetition;
                    Event.Dispatch(CompetitionEventType.SET_IS_DONE, new CompetitionEvent());
                    break;
            }

            // A reply whose id has no pending request still updates state and raises events, but
            // completes nothing.
            if (SingletonBase<AsyncOpManager>.Instance.HasManagedAsyncOp(id))
            {
                var asyncOp = SingletonBase<AsyncOpManager>.Instance.GetManagedAsyncOp<CompetitionRpcReq>(id);
                asyncOp.Done(CompetitionRpcReq.ToCompetitionException(errno, scheduleDay));
            }
        }

		void SetStatus(List<uint> info)
        {
            _phase = (CompetitionPhase)info[1];
            Event.Dispatch(CompetitionEventType.PHASE_VERIFIED, new CompetitionEvent());
        }
        void SetCompetitorList(List<uint> info, List<uint> competitorList)
        {
            _phase = (CompetitionPhase)info[1];
            _nextAvg = (int)info[2];
            // The server's position becomes a zero-based index: a reported 3 becomes 2.
            _startPosition = (int)info[3] - 1;
            // Opening the competition hides the op average until a next-day check sets ShowOpAvg
            // to true.
            _showOpAvg = false;
            // The list is cleared and refilled rather than replaced, so the reference returned by
            // CompetitorList stays current.
            _competitorList.Clear();
            for (int i=0; i<competitorList.Count; i++)
            {
                _competitorList.Add((int)competitorList[i]);
            }
            Event.Dispatch(CompetitionEventType.ON_OPEN_COMPETITION, new CompetitionEvent());
        }
        void CheckedNextDay(List<uint> info)
        {
            _phase = (CompetitionPhase)info[1];
            _nextAvg = (int)info[2];
            _showOpAvg = true;
            Event.Dispatch(CompetitionEventType.SET_IS_DONE, new CompetitionEvent());
        }
        void CompetitionEnding()
        {
            // The ending reply carries no phase value, so the phase is set locally.
            _phase = CompetitionPhase.Ending;
            Event.Dispatch(CompetitionEventType.ON_COMPETITION_ENDING, new CompetitionEvent());
        }
        private CompetitionPhase _phase;
        private List<int> _competitorList;
        private int _nextAvg;
        private int _startPosition;
        private bool _showOpAvg;
    }
}
