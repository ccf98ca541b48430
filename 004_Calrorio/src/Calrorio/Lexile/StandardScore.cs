/*
 * Serializable data shapes for the scoring exchange: the token reply and its error, the request
 * bodies for standard and Bayesian scoring, and the returned score.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Calrorio.Lexile
{
    [System.Serializable]
    public class AuthToken
    {
        public string accessToken;
        public int expiresIn;
    }

    [System.Serializable]
    public class AuthTokenError
    {
        public string message;
        public string exceptionType;
        public string additionalInfo;
    }

    [System.Serializable]
    public class StandardPostData
    {
        public string formId;
        public string framework;
        public int numberCorrect;
    }

    [System.Serializable]
    public class BayesianPostData
    {
        public string formId;
        public string framework;
        public int numberCorrect;
        /// <summary>
        /// PostResults fills these from the child's previous result and the whole days since that
        /// test.
        /// </summary>
        public int priorAbility;
        public int priorUncertainty;
        public int elapsedDays;
    }

    [System.Serializable]
    public class StandardScore
    {
        /// <summary>
        /// ReceiveResults converts ability to a displayed level and submits ability and uncertainty
        /// as text.
        /// </summary>
        public int ability;
        public int uncertainty;
        public string framework;
        public string apiVersion;
    }
}
