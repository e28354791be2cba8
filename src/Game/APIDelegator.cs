/*
 * Static helpers that send match-related server requests. Each method fills a request object,
 * attaches it to a fresh Http instance with addParam, and calls send with a route, an HTTP method
 * string and the caller's callback. Nothing is cached between calls, and the server reply goes
 * only to that callback. The constructor throws, so these methods are only reached through the
 * class name.
 */
using Api;
using JsonFx.Json;
using Evrera.Net;
using System.Collections.Generic;

namespace Game
{
    public class APIDelegator
    {
        public APIDelegator()
        {
            // Creating an instance always throws a UnityException, so every member is called
            // statically.
            throw new UnityEngine.UnityException("Static class");
        }

        public static void RequestCompetitionStart(int _numUser, Http.__CallBack _callback)
        {
            int _users = _numUser;

            // A user count below 1 (zero or negative) is replaced by 50; for example 0 becomes 50
            // and 3 stays 3.
            if(_users < 1)
            {
                _users = 50;
            }

                
            Http http = new Http();
            http.addParam(new STReqCompetitionStart() { numUser = _users });
            http.send("match/bingo", "get", _callback);
        }

        public static void RequestCompetitionEnd(string _gamekey, List<STGoodsList> _usedItemList, Evrera.Net.Http.__CallBack _callback)
        {
            STReqCompetitionEnd req = new STReqCompetitionEnd();
            req.gamekey = _gamekey;
            // When the list is null or empty, usedGoods is left unset, so the request carries no
            // used goods.
            if(null != _usedItemList && 0 < _usedItemList.Count)
            {
                req.usedGoods = _usedItemList;
            }

            Http http = new Http();
            http.addParam( req );
            http.send( "match/bingo/save", "post", _callback );
        }

        public static void RequestMatchStageInit(string _matchKey, Api.STPlayMap[] _processedStageInfos, Http.__CallBack _callback)
        {
            // The stage array is turned into a JSON string with JsonFx first and sent as the
            // single string field stageInfos.
            string pStageInfos = JsonWriter.Serialize( _processedStageInfos );
            Http http = new Http();
            http.addParam(new STCoopStageInit() { matchKey = _matchKey, stageInfos = pStageInfos });
            http.send("match/stage/init", "post", _callback);
        }

        public static void RequestTeamCooperationCreateOrMaking( bool _isCreate, int _numUser, Http.__CallBack _callback)
        {
            STReqCompetitionStart req = new STReqCompetitionStart();
            req.numUser = _numUser;
            string route = "match/cooperation/team/create";
            // Passing false switches to the "making" route and passing true keeps "create". Unlike
            // RequestCompetitionStart, numUser is passed through as given, with no default.
            if(_isCreate.Equals( false ))
            {
                route = "match/cooperation/team/making";
            }

            Http http = new Http();
            http.addParam( req );
            http.send(route, "get", _callback);
        }

        public static void RequestTeamCreateOrMaking( bool _isCreate, int _numUser, Http.__CallBack _callback)
        {
            STReqCompetitionStart req = new STReqCompetitionStart();
            req.numUser = _numUser;
            string route = "match/team/create";
            // This follows the same create/making choice as the cooperation version, but uses the
            // non-cooperation "match/team" routes.
            if(_isCreate.Equals( false ))
            {
                route = "match/team/making";
            }

            Http http = new Http();
            http.addParam( req );
            http.send(route, "get", _callback);
        }
        public static void RequestOneOnOneCooperationCreateOrMaking( bool _isCreate, int _numUser, Http.__CallBack _callback)
        {
            STReqCompetitionStart req = new STReqCompetitionStart();
            req.numUser = _numUser;
            string route = "match/cooperation/destroy/making";
            if(_isCreate.Equals( false ))
            {
                route = "match/cooperation/destroy/making";
            }

            Http http = new Http();
            http.addParam( req );
            http.send(route, "get", _callback);
        }
    }
}
