/*
 * Maps a byte array to a byte array of the same length for the user, MD5 and SHA-1 kinds. The user
 * kind applies a small arithmetic rule given as text; the other two use the named digest. The
 * constructors pick the kind, and for the user kind they parse the rule text once into a delegate
 * that UserHash then applies to each byte. The known algorithms hash the whole input once and tile
 * the digest to fill the input's length.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace PacMap.Anonymize
{
    public class HashFunction
    {
        private HashType type;
        /// <summary>
        /// The text "default" holds no valid rule, so the parameterless constructor always ends up
        /// with the fallback mapping.
        /// </summary>
        private string actionDescription = "default";
        private Operation action;

        public HashFunction()
        {
            type = HashType.User;
            ParseUserOperations();
        }

        public HashFunction(String userAction)
        {
            type = HashType.User;
            if((userAction != null)&&(userAction != "")) actionDescription = userAction;
            ParseUserOperations();
        }

        /// <summary>
        /// For MD5 and SHA-1 the rule is not parsed and userAction is ignored.
        /// </summary>
        public HashFunction(HashType kind, String userAction)
        {
            type = kind;

            if (type == HashType.User)
            {
                if ((userAction != null) && (userAction != "")) actionDescription = userAction;
                ParseUserOperations();
            }
        }

        public Byte[] HashThis(Byte[] input)
        {
            switch (type)
            {
                case HashType.User: return UserHash(input);
                case HashType.MD5:
                case HashType.SHA1: return KnownAlgorithmHash(input);
            }

            return null;
        }

        /// <summary>
        /// Operators and operands are separated by splitting the text twice: once on digits and
        /// spaces to keep the operators, once on operators and spaces to keep the numbers. The rule
        /// must start with an operator and pair each operator with one number. For "+3*2" this
        /// gives ["+","*"] and [3,2], so byte 5 becomes (5+3)*2 = 16. Text like "3+2" gives one
        /// operator and two numbers, so it falls back.
        /// </summary>
        private void ParseUserOperations()
        {
            Boolean errors = false;
            char[] operActC = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', ' ' };
            char[] numbActC = { '+', '-', '*', '/', '%', ' ' };

            String[] operations = actionDescription.Split(operActC, StringSplitOptions.RemoveEmptyEntries);
            String[] numbers = actionDescription.Split(numbActC, StringSplitOptions.RemoveEmptyEntries);

            Int32[] nums = null;
            Int32 parsedNumber;
            IList<Int32> intList = new List<Int32>();

            foreach (String number in numbers)
            {
                if (!Int32.TryParse(number, out parsedNumber)) errors = true;

                intList.Add(parsedNumber);
            }

            nums = intList.ToArray();

            if (operations.Count() != numbers.Count())
            {
                errors = true;
            }
            else
            {
                foreach (String operation in operations)
                {
                    if ((operation != "+")&&
                        (operation != "-")&&
                        (operation != "*")&&
                        (operation != "/")&&
                        (operation != "%")) errors = true;
                }
                // A division or remainder by zero falls back like any other bad rule.
                if (operations.Zip(nums, (operation, number) => (operation == "/" || operation == "%") && number == 0).Any(zero => zero)) errors = true;
            }

            if (!errors)
            {
                // Applies the operations strictly left to right with no precedence. Each helper
                // reads the current value of input, which is reassigned after every step.
                action = input =>
                {
                    // plus
                    Operation plus = (int num) => { return (input + num); };
                    Operation minus = (int num) => { return (input - num); };
                    Operation mult = (int num) => { return (input * num); };
                    Operation divide = (int num) => { return (input / num); };
                    Operation rest = (int num) => { return (input % num); };

                    for (int index = 0; index < operations.Length; index++)
                    {
                        if (operations[index] == "+") input = plus(nums[index]);
                        if (operations[index] == "-") input = minus(nums[index]);
                        if (operations[index] == "*") input = mult(nums[index]);
                        if (operations[index] == "/") input = divide(nums[index]);
                        if (operations[index] == "%") input = rest(nums[index]);
                    }

                    return input;
                };
            }
            else
            {
                // Fallback for any bad rule. An Int32's hash code is its own value, so byte 1 maps
                // to (1*70+96)%256 = 166.
                action = (num) => (((num.GetHashCode() * 70 + 96) % 256) & 0xFF);
            }
        }

        private Byte[] UserHash(Byte[] input)
        {
            IList<Byte> result = new List<Byte>();
            int hashedByte;

            foreach (byte initial in input)
            {
                hashedByte = action(initial);
                // Keeps only the low byte, so results outside 0–255 wrap; for example, -1 becomes
                // 255.
                hashedByte &= 0xFF;
                result.Add((Byte)hashedByte);
            }

            return result.ToArray();
        }

        private Byte[] KnownAlgorithmHash(Byte[] input)
        {
            IList<Byte> result = new List<Byte>();

            HashAlgorithm algorithm = null;

            if (type == HashType.MD5) algorithm = MD5.Create();
            if (type == HashType.SHA1) algorithm = new SHA1Managed();

            algorithm.Initialize();

            Byte[] hash = algorithm.ComputeHash(input);
            algorithm.Dispose();
            // Tiles the digest: a 40-byte input with a 16-byte MD5 digest gets two full copies (32
            // bytes) plus 8 more bytes.
            Int32 times = input.Length / hash.Length;

            if (times != 0)
            {
                for (int cycle = 1; cycle <= times; cycle++)
                {
                    result = result.Concat(hash).ToList();
                }
            }

            int rest = input.Length % hash.Length;

            if (rest != 0)
            {
                // The remainder comes from the reversed digest, so those 8 bytes are the digest's
                // last 8 in reverse order. An input shorter than the digest receives only this
                // reversed part, and an empty input yields an empty array.
                IEnumerable<Byte> part = hash.Reverse().Take(rest);
                result = result.Concat(part).ToList();
            }

            return result.ToArray();
        }

        private delegate int Operation(int input);
    }
}
